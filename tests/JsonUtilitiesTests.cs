/*
 * Checks that FlattenJValues, run on a dictionary freshly read by Newtonsoft.Json, turns a nested
 * object into a string-to-string dictionary and leaves each array, nested or top-level, as its
 * compact JSON text.
 */
using System.Collections.Generic;
using Dice.Client;
using Newtonsoft.Json;
using Xunit;

namespace Dice.Tests
{
    public class JsonUtilitiesTests
    {
        [Fact]
        public void FlattenKeepsNestedArraysAndObjectsAsTheirJson()
        {
            var properties = JsonConvert.DeserializeObject<Dictionary<string, object>>("{\"ImagePaths\":{\"Background\":\"bg.png\",\"Sizes\":[1,2]},\"Ids\":[3,4]}");

            // Works in place, because the same dictionary is read back afterwards.
            JsonUtilities.FlattenJValues(properties);

            var imagePaths = (Dictionary<string, string>)properties["ImagePaths"];
            Assert.Equal("bg.png", imagePaths["Background"]);
            Assert.Equal("[1,2]", imagePaths["Sizes"]);
            Assert.Equal("[3,4]", properties["Ids"]);
        }
    }
}
