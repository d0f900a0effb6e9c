using System;
using System.Text;
using Abp.Dependency;
using OtpNet;

namespace Peltafen.Compliance.Authentication.TwoFactor.Google
{
    /// <summary>
    /// Time-based one-time passwords (RFC 6238) of an authenticator app, from the account's secret key.
    /// </summary>
    public class GoogleTwoFactorAuthenticateService : ITransientDependency
    {
        public GoogleAuthenticatorSetupCode GenerateSetupCode(string issuer, string accountTitle, string accountSecretKey)
        {
            var manualEntryKey = Base32Encoding.ToString(Encoding.UTF8.GetBytes(accountSecretKey)).TrimEnd('=');

            return new GoogleAuthenticatorSetupCode
            {
                Account = accountTitle,
                AccountSecretKey = accountSecretKey,
                ManualEntryKey = manualEntryKey,
                QrCodeSetupImageUrl = $"otpauth://totp/{Uri.EscapeDataString(issuer)}:{Uri.EscapeDataString(accountTitle)}?secret={manualEntryKey}&issuer={Uri.EscapeDataString(issuer)}"
            };
        }

        /// <summary>
        /// Accepts the code of the current time step, or of the step before or after it.
        /// </summary>
        public bool ValidateTwoFactorPin(string accountSecretKey, string twoFactorCodeFromClient)
        {
            var totp = new Totp(Encoding.UTF8.GetBytes(accountSecretKey));
            return totp.VerifyTotp(twoFactorCodeFromClient?.Trim() ?? string.Empty, out _, new VerificationWindow(1, 1));
        }
    }
}
