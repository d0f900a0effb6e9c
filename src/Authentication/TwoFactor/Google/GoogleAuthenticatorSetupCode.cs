/*
 * Holds the values produced when a two-factor setup code is built; the setters are internal, so
 * only this assembly can fill them.
 */
namespace Peltafen.Compliance.Authentication.TwoFactor.Google
{
    public class GoogleAuthenticatorSetupCode
    {
        public string Account { get; internal set; }

        public string AccountSecretKey { get; internal set; }

        public string ManualEntryKey { get; internal set; }

        public string QrCodeSetupImageUrl { get; internal set; }
    }
}
