using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Dice.Client
{
  public static class JsonUtilities
  {
    /// <summary>
    /// Replaces JSON token values with plain objects in place; nested objects become string
    /// dictionaries (see CoerceMap), nested arrays their JSON.
    /// </summary>
    public static void FlattenJValues(Dictionary<string, object> container)
    {
        if (container != null)
        {
            bool goAgain = true;
            while (goAgain)
            {
                goAgain = false;
                // Changing the dictionary breaks enumeration, so each replacement restarts the
                // scan; cost grows with the square of the number of entries.
                foreach (KeyValuePair<string, object> keyValue in container)
                {
                    JContainer jContainer = keyValue.Value as JContainer;
                    if (jContainer != null)
                    {                        
                        container[keyValue.Key] = CoerceMap(jContainer) ?? (object)jContainer.ToString(Formatting.None);
                        goAgain = true;
                        break;
                    }
                    else
                    {
                        JValue jVal = keyValue.Value as JValue;
                        if (jVal != null)
                        {
                            container[keyValue.Key] = jVal.Value;
                            goAgain = true;
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reads a JSON object value (a JObject or any dictionary) as a map of strings: plain values
    /// become their invariant text, nested objects and arrays their JSON. Anything else gives null.
    /// </summary>
    public static Dictionary<string, string> CoerceMap(object value)
    {
        var result = new Dictionary<string, string>();
        var jObject = value as JObject;
        if (jObject != null)
        {
            foreach (var property in jObject.Properties())
            {
                var jValue = property.Value as JValue;
                result[property.Name] = jValue != null ? ToText(jValue.Value) : property.Value.ToString(Formatting.None);
            }
            return result;
        }

        var dictionary = value as System.Collections.IDictionary;
        if (dictionary != null)
        {
            foreach (System.Collections.DictionaryEntry entry in dictionary)
            {
                result[ToText(entry.Key)] = ToText(entry.Value);
            }
            return result;
        }
        return null;
    }

    static string ToText(object value)
    {
        return value == null ? null : System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
    }
  }
}
