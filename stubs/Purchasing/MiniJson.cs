// Stand-in for Unity IAP's UnityEngine.Purchasing.MiniJson: JSON text to Dictionary<string, object> / List<object> / string / long / double / bool / null.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    public static class MiniJson
    {
        // Returns null when the text is not JSON.
        public static object JsonDecode(string json)
        {
            try
            {
                if (json == null)
                    return null;
                using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
                    return Convert(JToken.ReadFrom(reader));
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object Convert(JToken token)
        {
            switch (token)
            {
                case JObject o:
                    return o.Properties().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JArray a:
                    return a.Select(Convert).ToList();
                case JValue v:
                    return v.Value;
                default:
                    return null;
            }
        }
    }
}
