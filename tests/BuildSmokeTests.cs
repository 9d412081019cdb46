/*
 * Checks that an assembly named Dice.Client.Serializers can be loaded by that exact name.
 */
using Xunit;

namespace Dice.Tests
{
    public class BuildSmokeTests
    {
        [Fact]
        public void SerializersAssemblyIsNamedAsBootstrapLoadsIt()
        {
            Assert.NotNull(System.Reflection.Assembly.Load("Dice.Client.Serializers"));
        }
    }
}
