/*
 * Builds the fixed list of payment gateways known to the application from its configuration. Each
 * PaymentGatewayConfiguration pairs a gateway type with a setting string. It reads its on/off flag
 * from the configuration each time IsActive is called, so a changed value is seen on the next
 * check. PaymentGateways creates new instances on every read.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Configuration;
using Peltafen.Compliance.Configuration;

namespace Peltafen.Compliance.MultiTenancy.Payments
{
    public partial class PaymentGatewayStore
    {
        private readonly IConfigurationRoot _appConfiguration;

        public PaymentGatewayStore(IAppConfigurationAccessor appConfigurationAccessor)
        {
            _appConfiguration = appConfigurationAccessor.Configuration;
        }

        /// <summary>
        /// The gateways the application knows; "Payment:{GatewayType}:IsActive" of the configuration turns each on.
        /// </summary>
        private IEnumerable<PaymentGatewayConfiguration> PaymentGateways => new[]
        {
            new PaymentGatewayConfiguration(_appConfiguration, "Paypal", "PayPal"),
            new PaymentGatewayConfiguration(_appConfiguration, "Stripe", "Stripe")
        };

        private class PaymentGatewayConfiguration
        {
            private readonly IConfiguration _configuration;

            public PaymentGatewayConfiguration(IConfiguration configuration, string gatewayType, string setting)
            {
                _configuration = configuration;
                GatewayType = gatewayType;
                Setting = setting;
            }

            public string GatewayType { get; }

            public string Setting { get; }

            public bool IsActive()
            {
                // A missing key or any value other than "true" or "false" (case-insensitive)
                // counts as off. For example, "Payment:Stripe:IsActive" = "True" parses to true
                // and turns Stripe on.
                return bool.TryParse(_configuration[$"Payment:{GatewayType}:IsActive"], out var isActive) && isActive;
            }
        }
    }
}
