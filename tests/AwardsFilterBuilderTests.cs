/*
 * Checks that AwardsFilterBuilder returns an empty result, without throwing, both for a Daily
 * scope the reply lacks and with no scope set, where the reply's only scope, Default, maps to
 * null.
 */
using System.Collections.Generic;
using TorneVik.Common;
using Xunit;

namespace Dice.Tests
{
    public class AwardsFilterBuilderTests
    {
        [Fact]
        public void MissingOrEmptyScopesGiveNoAwards()
        {
            var reply = new AchievementGetResponse
            {
                Achievements = new Dictionary<AchievementScope, Dictionary<AchievementType, List<AchievementWithProgress>>>
                {
                    { AchievementScope.Default, null }
                }
            };

            Assert.Empty(new AwardsFilterBuilder().SetScope(AchievementScope.Daily).Filter(reply));
            Assert.Empty(new AwardsFilterBuilder().Filter(reply));
        }
    }
}
