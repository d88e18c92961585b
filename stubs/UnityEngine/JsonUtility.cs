// Stand-in for Unity's UnityEngine.JsonUtility: JSON of the fields Unity serializes (public or
// [SerializeField]), enums as numbers, Object references as {"instanceID": n}; reading keeps
// defaults for absent fields and skips values of the wrong shape, as Unity does.
using System;
using System.Collections;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            JToken token = WriteFields(obj, 0);
            return token.ToString(prettyPrint ? Formatting.Indented : Formatting.None);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
            // Only Object types are refused here; Unity's check also throws this exception for an
            // abstract type.
            if (typeof(Object).IsAssignableFrom(type))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            object instance = SceneFiles.CreateInstance(type);
            FromJsonOverwrite(json, instance);
            return instance;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            JObject values;
            try
            {
                values = JObject.Parse(json);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            var ctx = new SceneFiles.LoadContext { lenient = true };
            SceneFiles.ApplyValues(objectToOverwrite, values, ctx, false);
            SceneFiles.FillDefaults(objectToOverwrite, objectToOverwrite.GetType(), false, 0);
        }

        private static JObject WriteFields(object value, int depth)
        {
            var result = new JObject();
            foreach (var f in SceneFiles.SerializedFields(value.GetType()))
            {
                result[f.Name] = Write(f.GetValue(value), f.FieldType, depth + 1);
            }
            return result;
        }

        private static JToken Write(object value, Type declared, int depth)
        {
            if (value == null)
            {
                if (declared == typeof(string)) return new JValue("");
                if (declared.IsArray || SceneFiles.IsList(declared)) return new JArray();
                if (typeof(Object).IsAssignableFrom(declared)) return new JObject { ["instanceID"] = 0 };
                if (SceneFiles.IsSerializableClass(declared) && depth < 10) return WriteFields(SceneFiles.CreateInstance(declared), depth);
                return JValue.CreateNull();
            }
            switch (value)
            {
                case string s: return new JValue(s);
                case bool b: return new JValue(b);
                case Enum e: return new JValue(Convert.ToInt64(e, CultureInfo.InvariantCulture));
                case float f: return new JValue(f);
                case double d: return new JValue(d);
                case Object o: return new JObject { ["instanceID"] = o.GetInstanceID() };
            }
            Type type = value.GetType();
            if (type.IsPrimitive) return new JValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            if (value is IList list && (type.IsArray || SceneFiles.IsList(type)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var array = new JArray();
                foreach (object item in list) array.Add(Write(item, element, depth + 1));
                return array;
            }
            if (depth > 10) return JValue.CreateNull();
            return WriteFields(value, depth);
        }
    }
}
