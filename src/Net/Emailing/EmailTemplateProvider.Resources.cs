using System.IO;
using Abp;
using Abp.Reflection.Extensions;

namespace Peltafen.Compliance.Net.Emailing;

public partial class EmailTemplateProvider
{
    /// <summary>
    /// Reads a template shipped as an embedded resource of this assembly; name is the resource name.
    /// </summary>
    private string GetTemplate(string name)
    {
        using (var stream = typeof(EmailTemplateProvider).GetAssembly().GetManifestResourceStream(name))
        {
            if (stream == null)
            {
                throw new AbpException("Could not find the e-mail template: " + name);
            }

            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
