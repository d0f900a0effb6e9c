/*
 * Contract for reading the password complexity settings asynchronously.
 */
using System.Threading.Tasks;

namespace Peltafen.Compliance.Security
{
    public interface IPasswordComplexitySettingStore
    {
        Task<PasswordComplexitySetting> GetSettingsAsync();
    }
}
