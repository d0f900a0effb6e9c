namespace Peltafen.Compliance
{
    public class AppConsts
    {
        /// <summary>
        /// Claim type of the user name claim until SignInManager replaces it.
        /// </summary>
        public const string UserIdentifier = "http://www.aspnetboilerplate.com/identity/claims/userIdentifier";
    }
}
