/*
 * Reads SMTP settings the way the base configuration does, except that the stored password is
 * encrypted and is decrypted with the shared string cipher on every read.
 */
using Abp.Configuration;
using Abp.Net.Mail.Smtp;
using Abp.Runtime.Security;

namespace Peltafen.Compliance.Net.Emailing;

public class ComplianceSmtpEmailSenderConfiguration : SmtpEmailSenderConfiguration
{
    public ComplianceSmtpEmailSenderConfiguration(ISettingManager settingManager)
        : base(settingManager)
    {
    }

    public override string Password
    {
        get
        {
            // GetNotEmptySettingValue throws when the setting is empty, so a missing password
            // fails here before decryption.
            var passwordEncrypt = GetNotEmptySettingValue(Abp.Net.Mail.EmailSettingNames.Smtp.Password);
            return SimpleStringCipher.Instance.Decrypt(passwordEncrypt);
        }
    }
}
