using Microsoft.Extensions.Configuration;

namespace Peltafen.Compliance.Configuration
{
    public partial class AppAzureKeyVaultConfigurer
    {
    }
}
