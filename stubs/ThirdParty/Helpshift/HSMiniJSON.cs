// Stand-in for the MiniJSON parser that ships with the Helpshift SDK (HSMiniJSON.Json). Parsing is done by
// Newtonsoft.Json; the result has MiniJSON's shapes: Dictionary<string, object> for objects, List<object> for
// arrays, long or double for numbers, string, bool or null. Text that is not JSON gives null.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HSMiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                using (var reader = new JsonTextReader(new StringReader(json)))
                {
                    // Dates stay strings, as MiniJSON leaves them.
                    reader.DateParseHandling = DateParseHandling.None;
                    return ToPlain(JToken.ReadFrom(reader));
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object ToPlain(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var dictionary = new Dictionary<string, object>();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        dictionary[property.Name] = ToPlain(property.Value);
                    }
                    return dictionary;
                case JTokenType.Array:
                    var list = new List<object>();
                    foreach (JToken item in (JArray)token)
                    {
                        list.Add(ToPlain(item));
                    }
                    return list;
                case JTokenType.Integer:
                    object number = ((JValue)token).Value;
                    // Too long for a long: MiniJSON then gives a double.
                    return number is long ? number : double.Parse(token.ToString(), CultureInfo.InvariantCulture);
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return token.ToString();
            }
        }
    }
}
