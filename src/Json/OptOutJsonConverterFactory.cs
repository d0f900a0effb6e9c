using System;

namespace Peltafen.Compliance.Json
{
    public class OptOutJsonConverterFactory : JsonConverterFactoryDecorator
    {
        /// <summary>
        /// Claims every type; converter creation is inherited unchanged from the base factory.
        /// </summary>
        public override bool CanConvert(Type typeToConvert) => true;
    }
}
