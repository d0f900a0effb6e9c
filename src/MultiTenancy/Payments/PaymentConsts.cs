namespace Peltafen.Compliance.MultiTenancy.Payments
{
    public static class PaymentConsts
    {
        /// <summary>Days of the period a payment amount is quoted for.</summary>
        public const int PeriodDayCount = 1;

        public const int HourlyDurationsPerDay = 24;
    }
}
