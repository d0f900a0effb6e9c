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
            // The rules of Identity's default password options, which the user manager validates
            // with: a digit, a lower and an upper case letter, a symbol and at least six characters.
            var setting = new PasswordComplexitySetting();
            setting.RequireDigit = true;
            setting.RequireLowercase = true;
            setting.RequireNonAlphanumeric = true;
            setting.RequireUppercase = true;
            setting.RequiredLength = 6;
            return setting;
        }
    }
}
