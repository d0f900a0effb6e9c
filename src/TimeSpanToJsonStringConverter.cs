/*
 * Converts TimeSpan values to and from JSON strings in the invariant constant format, e.g. one
 * day, two hours and three minutes becomes "1.02:03:00".
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace Peltafen.Compliance
{
    public class TimeSpanToJsonStringConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((TimeSpan)value).ToString("c", CultureInfo.InvariantCulture));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Parsing uses the invariant culture and accepts any form TimeSpan.Parse reads, not
            // only the written one.
            return TimeSpan.Parse(Convert.ToString(reader.Value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(TimeSpan);
        }
    }
}
