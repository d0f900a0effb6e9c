/*
 * Returns the payment gateways whose IsActive() check passes, each turned into a
 * PaymentGatewayModel that carries its gateway type and its setting wrapped as a localizable
 * string for the current culture.
 */
using System.Collections.Generic;
using System.Linq;
using Abp.Dependency;
using Abp.UI;
using Microsoft.Extensions.Configuration;
using Peltafen.Compliance.Configuration;
using Peltafen.Compliance.Localization.SourceFiles;

namespace Peltafen.Compliance.MultiTenancy.Payments
{
    public partial class PaymentGatewayStore: IPaymentGatewayStore, ITransientDependency
    {
        public List<PaymentGatewayModel> GetActiveGateways()
        {
	        return PaymentGateways
		        .Where(gateway => gateway.IsActive())
		        .Select(gateway => new PaymentGatewayModel
		        {
			        GatewayType = gateway.GatewayType,
			        Setting = XmlLocalizableString.CreateForCurrentCulture(gateway.Setting)
		        }).ToList();
        }
    }
}
