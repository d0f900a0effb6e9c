/*
 * Converter factory that accepts no type and builds no converter, so the serializer keeps using
 * its own converters.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Peltafen.Compliance.Json
{
    public class JsonConverterFactoryDecorator : JsonConverterFactory
    {
        public override bool CanConvert(Type typeToConvert) => false;

        public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options) =>
            null;
    }
}
