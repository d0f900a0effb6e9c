namespace Peltafen.Compliance.MultiTenancy.Payments
{
    /// <summary>
    /// The value of each member is its length in days.
    /// </summary>
    public enum PaymentPeriodType
    {
        Daily = 1,
        Weekly = 7,
        Monthly = 30,
        Annual = 365
    }

    public static class PaymentPeriodTypeExtensions
    {
        public static int ToDays(this PaymentPeriodType periodType)
        {
            return (int)periodType;
        }
    }
}
