/*
 * JSON serializer abstraction that turns metadata text into a dictionary and objects into text.
 */
using System.Collections.Generic;

namespace TorneVik.Common
{
    public interface IJsonSerializer
    {
        Dictionary<string, object> DeserializeMetadata(string json);

        string SerializeToString(object value);
    }
}
