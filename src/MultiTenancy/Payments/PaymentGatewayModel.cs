/*
 * Pairs a payment gateway's type name with its setting string.
 */
namespace Peltafen.Compliance.MultiTenancy.Payments
{
    public class PaymentGatewayModel
    {
        public string GatewayType { get; set; }

        public string Setting { get; set; }
    }
}
