using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using TorneVik.Client.Services.Logging;
using Newtonsoft.Json.Linq;

namespace Dice.Client
{
  public static class JsonUtilities
  {
    /// <summary>
    /// Replaces JSON token values with plain objects in place; nested containers become string
    /// dictionaries.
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
                        container[keyValue.Key] = jContainer.ToObject<Dictionary<string, string>>();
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
  }
}
