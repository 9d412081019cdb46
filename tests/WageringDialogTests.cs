/*
 * Checks two properties of PVPWageringDialogViewModel that are worked out from its private state:
 * the opponent's level badge and the challenge text. The tests add the needed components to fresh
 * game objects and register StaticImages through CommonServiceFactory. They write the dialog's
 * private fields directly by reflection, so each property is read against exactly the state the
 * test chose.
 */
using System;
using System.Reflection;
using TorneVik.Common;
using TorneVik.Dice.Common;
using UnityEngine;
using Xunit;

namespace Dice.Tests
{
    /// <summary>The stake match dialog given a plain opponent, on the engine stand-in.</summary>
    [Collection("Engine")]
    public class WageringDialogTests : IDisposable
    {
        /// <summary>
        /// Unregisters the three service types these tests touch and resets the engine, so nothing
        /// carries over into other tests of the Engine collection.
        /// </summary>
        public void Dispose()
        {
            CommonServiceFactory.Unregister<StaticImages>();
            CommonServiceFactory.Unregister<Views>();
            CommonServiceFactory.Unregister<PVPWageringManager>();
            EngineLoop.Reset();
        }

        [Fact]
        public void OpponentBadgeFollowsTheOpponentsLevel()
        {
            EngineLoop.Reset();
            new GameObject("Views").AddComponent<Views>();
            var images = CommonServiceFactory.Register(new GameObject("StaticImages").AddComponent<StaticImages>());
            // Three distinct sprites, so Assert.Same can tell which index the dialog picked.
            var badges = new Sprite[3];
            for (int i = 0; i < badges.Length; i++)
            {
                badges[i] = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            }
            // The badge array is private, so reflection fills it with the test's sprites.
            typeof(StaticImages).GetField("_levelBadgesIconsSprite", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(images, badges);
            var dialog = new GameObject("Dialog").AddComponent<PVPWageringDialogViewModel>();
            typeof(PVPWageringDialogViewModel).GetField("_opponentInfo", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(dialog, new PvPWageringBuddy { Level = 25, PvPWageringGamesPlayed = 3 });

            // A level of 25 is expected to give the third of the three badges, index 2.
            Assert.Same(badges[2], dialog.OpponentLevelImage);
        }

        [Fact]
        public void ReceivedChallengeTextIsNotTheStartGameText()
        {
            EngineLoop.Reset();
            new GameObject("Views").AddComponent<Views>();
            var dialog = new GameObject("Dialog").AddComponent<PVPWageringDialogViewModel>();
            var manager = new GameObject("PVPWageringManager").AddComponent<PVPWageringManager>();
            manager.SelectedTier = new PvPWageringTierDto { TierName = "Gold" };
            // The dialog holds its manager in this private field, so the test hands it one whose
            // SelectedTier is set.
            typeof(PVPWageringDialogViewModel).GetField("_pvpWageringManager", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dialog, manager);
            typeof(PVPWageringDialogViewModel).GetField("_opponentInfo", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(dialog, new PvPWageringBuddy { DisplayName = "Robin" });
            typeof(PVPWageringDialogViewModel).GetField("_gameStart", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dialog, true);
            Assert.StartsWith("Do you want to start a Game with Robin", dialog.ChallengeDetails);

            // ChallengeDetails is read again after the flags change, so it is worked out on each
            // read. Clearing _gameStart and setting _acceptChallenge switches it to the
            // received-challenge wording, which still names the opponent.
            typeof(PVPWageringDialogViewModel).GetField("_gameStart", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dialog, false);
            typeof(PVPWageringDialogViewModel).GetField("_acceptChallenge", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dialog, true);

            Assert.StartsWith("Robin wants to challenge you", dialog.ChallengeDetails);
        }
    }
}
