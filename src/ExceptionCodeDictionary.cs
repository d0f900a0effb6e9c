using System;
using System.Collections.Generic;
using Abp.Authorization;
using Abp.Domain.Entities;
using Abp.Runtime.Validation;
using Abp.UI;

namespace Peltafen.Compliance
{
    /// <summary>
    /// Error codes of the exception types the domain layer throws, by type.
    /// </summary>
    public static class ExceptionCodeDictionary
    {
        public static Dictionary<Type, int> Codes { get; } = new Dictionary<Type, int>();

        public static void InitializeDictionary()
        {
            Codes[typeof(UserFriendlyException)] = 400;
            Codes[typeof(AbpValidationException)] = 422;
            Codes[typeof(AbpAuthorizationException)] = 403;
            Codes[typeof(EntityNotFoundException)] = 404;
        }
    }
}
