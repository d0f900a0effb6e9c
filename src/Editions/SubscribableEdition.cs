using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Application.Editions;
using Newtonsoft.Json;
using Peltafen.Compliance.MultiTenancy.Payments;

namespace Peltafen.Compliance.Editions
{
    /// <summary>
    /// An edition tenants subscribe to, with its prices per period and its trial.
    /// </summary>
    public class SubscribableEdition : Edition
    {
        /// <summary>
        /// The edition a tenant moves to when its subscription of this edition ends.
        /// </summary>
        public int? ExpiringEditionId { get; set; }

        public decimal? DailyPrice { get; set; }

        public decimal? WeeklyPrice { get; set; }

        public decimal? MonthlyPrice { get; set; }

        public decimal? AnnualPrice { get; set; }

        public int? TrialDayCount { get; set; }

        /// <summary>
        /// Setting values a tenant of this edition gets; stored as JSON.
        /// </summary>
        public string AppSettingsJson { get; set; }

        [NotMapped]
        public Dictionary<string, string> AppSettings
        {
            get => AppSettingsJson == null ? null : JsonConvert.DeserializeObject<Dictionary<string, string>>(AppSettingsJson);
            set => AppSettingsJson = value == null ? null : JsonConvert.SerializeObject(value);
        }

        [NotMapped]
        public bool IsFree => !DailyPrice.HasValue && !WeeklyPrice.HasValue && !MonthlyPrice.HasValue && !AnnualPrice.HasValue;

        public decimal GetPaymentAmount(PaymentPeriodType? paymentPeriodType)
        {
            switch (paymentPeriodType)
            {
                case PaymentPeriodType.Daily:
                    return DailyPrice ?? 0;
                case PaymentPeriodType.Weekly:
                    return WeeklyPrice ?? 0;
                case PaymentPeriodType.Monthly:
                    return MonthlyPrice ?? 0;
                case PaymentPeriodType.Annual:
                    return AnnualPrice ?? 0;
                default:
                    throw new System.ArgumentException("Unknown payment period type: " + paymentPeriodType);
            }
        }
    }
}
