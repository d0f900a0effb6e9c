namespace Peltafen.Compliance.Authorization
{
    /// <summary>
    /// Claim types that stand in for the user name and the user's database id once the principal's own
    /// claims are replaced.
    /// </summary>
    public static class ReplacedClaimTypes
    {
        public const string UserName = "urn:peltafen:compliance:claims:username";

        public const string UserDbId = "urn:peltafen:compliance:claims:userdbid";
    }
}
