using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Entities;
using Abp.Domain.Repositories;
using Abp.Runtime.Caching;
using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.Security
{
    /// <summary>
    /// Supplies the password rules used when validating passwords.
    /// </summary>
    public class PasswordComplexitySettingStore : IPasswordComplexitySettingStore, ITransientDependency
    {
        public async Task<PasswordComplexitySetting> GetSettingsAsync()
        {
            // Every rule is off and the minimum length is zero, so any password, including an
            // empty one, passes.
            var setting = new PasswordComplexitySetting();
            setting.RequireDigit = false;
            setting.RequireLowercase = false;
            setting.RequireNonAlphanumeric = false;
            setting.RequireUppercase = false;
            setting.RequiredLength = 0;
            return setting;
        }
    }
}
