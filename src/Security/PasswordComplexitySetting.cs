namespace Peltafen.Compliance.Security
{
    /// <summary>
    /// The rules a password must satisfy.
    /// </summary>
    public class PasswordComplexitySetting
    {
        public bool RequireDigit { get; set; }

        public bool RequireLowercase { get; set; }

        public bool RequireNonAlphanumeric { get; set; }

        public bool RequireUppercase { get; set; }

        public int RequiredLength { get; set; }
    }
}
