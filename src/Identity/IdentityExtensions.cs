/*
 * ReplaceClaim lazily swaps every claim of newClaim's type for newClaim. When no claim has that
 * type, newClaim is not added.
 */
using Microsoft.AspNetCore.Authentication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace Peltafen.Compliance.Identity
{
    public static class IdentityExtensions
    {
        public static IEnumerable<Claim> ReplaceClaim(
        this IEnumerable<Claim> claimsIdentity, Claim newClaim)
        {
            return claimsIdentity.Select(claim => claim.Type == newClaim.Type ? newClaim : claim);
        }
    }
}
