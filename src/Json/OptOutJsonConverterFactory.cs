using System;

namespace Peltafen.Compliance.Json
{
    public class OptOutJsonConverterFactory : JsonConverterFactoryDecorator
    {
        /// <summary>
        /// Opts out of every type, so the serializer's own converters apply; the base factory
        /// creates no converter.
        /// </summary>
        public override bool CanConvert(Type typeToConvert) => false;
    }
}
