/*
 * Contract for listing the payment gateways that are currently switched on.
 */
using System.Collections.Generic;

namespace Peltafen.Compliance.MultiTenancy.Payments
{
    public interface IPaymentGatewayStore
    {
        List<PaymentGatewayModel> GetActiveGateways();
    }
}
