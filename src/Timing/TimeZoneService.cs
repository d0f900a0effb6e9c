/*
 * Chooses the default time zone id for a setting scope and wraps TimeZoneInfo lookups. Application
 * falls back to the server's local zone, Tenant and any other scope to UTC, and User reuses the
 * Tenant result through a recursive call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Application.Services.Dto;
using Abp.Configuration;
using Abp.Dependency;
using Abp.Extensions;

namespace Peltafen.Compliance.Timing
{
    public class TimeZoneService : ITimeZoneService, ITransientDependency
    {
        public async Task<string> GetDefaultTimezoneAsync(SettingScopes scope, int? tenantId)
        {
            string defaultValue;
            switch (scope)
            {
                case SettingScopes.Application:
                    // The local zone comes from the host's settings, so this default can differ
                    // from one server to another.
                    defaultValue = TimeZoneInfo.Local.Id;
                    break;
                case SettingScopes.Tenant:
                    defaultValue = TimeZoneInfo.Utc.Id;
                    break;
                case SettingScopes.User:
                    // The recursion stops after one step, because the Tenant branch returns the
                    // UTC id directly.
                    defaultValue =
                        await GetDefaultTimezoneAsync(SettingScopes.Tenant,
                            tenantId); //User is using tenant's timezone as default
                    break;
                default:
                    defaultValue = TimeZoneInfo.Utc.Id;
                    break;
            }

            // Any blank id is replaced by the UTC id.
            return defaultValue.IsNullOrWhiteSpace() ? TimeZoneInfo.Utc.Id : defaultValue;
        }

        public TimeZoneInfo FindTimeZoneById(string timezoneId)
        {
            // Throws TimeZoneNotFoundException for an id this system does not know.
            return TimeZoneInfo.FindSystemTimeZoneById(timezoneId);
        }

        public List<NameValueDto> GetWindowsTimezones()
        {
            // Lists every system zone sorted by display name, with DisplayName as Name and Id as
            // Value.
            return TimeZoneInfo.GetSystemTimeZones().OrderBy(t => t.DisplayName).Select(tz => new NameValueDto
                {
                    Name = tz.DisplayName,
                    Value = tz.Id
                })
                .ToList();
        }
    }
}
