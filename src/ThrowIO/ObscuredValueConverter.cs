using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using System;

namespace ThrowIO
{
    /// <summary>
    /// Lets Json.NET write ObscuredInt, ObscuredLong and ObscuredBool as plain JSON numbers and
    /// bools and read them back (also as list items), so the saved profile holds no crypto keys.
    /// </summary>
    public class ObscuredValueConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ObscuredInt) || objectType == typeof(ObscuredLong) || objectType == typeof(ObscuredBool);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is ObscuredInt)
            {
                writer.WriteValue((int)(ObscuredInt)value);
            }
            else if (value is ObscuredLong)
            {
                writer.WriteValue((long)(ObscuredLong)value);
            }
            else
            {
                writer.WriteValue((bool)(ObscuredBool)value);
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (objectType == typeof(ObscuredInt))
            {
                return (ObscuredInt)Convert.ToInt32(reader.Value);
            }
            if (objectType == typeof(ObscuredLong))
            {
                return (ObscuredLong)Convert.ToInt64(reader.Value);
            }
            return (ObscuredBool)Convert.ToBoolean(reader.Value);
        }
    }
}
