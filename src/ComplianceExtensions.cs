using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Peltafen.Compliance
{
    public static class ComplianceExtensions
    {
        /// <summary>
        /// Removes the diacritics of the letters, e.g. "Gestión" -> "Gestion".
        /// </summary>
        public static string NormalizeDiacritics(this string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }

            var letters = text.Normalize(NormalizationForm.FormD)
                .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark);
            return new string(letters.ToArray()).Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// The date format of Zoho Creator fields, e.g. 05-Mar-2026.
        /// </summary>
        public static string ToZohoDateString(this DateTime date)
        {
            return date.ToString("dd-MMM-yyyy", CultureInfo.InvariantCulture);
        }

        public static string Join<T>(this IEnumerable<T> source, string separator)
        {
            return string.Join(separator, source);
        }

        /// <summary>
        /// The UTC calendar day of the date, at midnight.
        /// </summary>
        public static DateTime ToDateOnlyUtc(this DateTime date)
        {
            var utc = date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : date;
            return new DateTime(utc.Year, utc.Month, utc.Day, 0, 0, 0, DateTimeKind.Utc);
        }
    }
}
