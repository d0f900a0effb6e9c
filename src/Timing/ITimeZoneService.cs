/*
 * Declares a default timezone lookup by setting scope and optional tenant, a TimeZoneInfo lookup
 * by id, and a NameValueDto list of Windows timezones.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Application.Services.Dto;
using Abp.Configuration;

namespace Peltafen.Compliance.Timing
{
    public interface ITimeZoneService
    {
        Task<string> GetDefaultTimezoneAsync(SettingScopes scope, int? tenantId);

        TimeZoneInfo FindTimeZoneById(string timezoneId);

        List<NameValueDto> GetWindowsTimezones();
    }
}
