namespace Peltafen.Compliance.MultiTenancy.Payments
{
    public enum EditionPaymentType
    {
        /// <summary>Payment on the first registration of a tenant.</summary>
        NewRegistration = 0,

        /// <summary>A trial tenant buys the edition it tries.</summary>
        BuyNow = 1,

        /// <summary>A tenant moves to a higher edition.</summary>
        Upgrade = 2,

        /// <summary>A tenant extends the subscription of its edition.</summary>
        Extend = 3
    }
}
