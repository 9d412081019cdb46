/*
 * Checks that a completed-game cell for a game with no stake has no wagering styling:
 * IsPVPWagering is false, the tier colour is white and there is no stroke. Dispose unregisters the
 * StaticImages service registered for the test and resets the engine.
 */
using System;
using TorneVik.Common;
using TorneVik.Dice.Common;
using UnityEngine;
using Xunit;

namespace Dice.Tests
{
    /// <summary>Game list cells given plain games, on the engine stand-in.</summary>
    [Collection("Engine")]
    public class GameCellTests : IDisposable
    {
        public void Dispose()
        {
            CommonServiceFactory.Unregister<StaticImages>();
            EngineLoop.Reset();
        }

        [Fact]
        public void CompletedCellOfAGameWithoutStakeHasPlainStyling()
        {
            EngineLoop.Reset();
            CommonServiceFactory.Register(new GameObject("StaticImages").AddComponent<StaticImages>());
            var cell = new GameObject("Cell").AddComponent<CompletedGameCellViewModel>();
            cell.SetData(new GameInfoDto { GameId = "g1", OpponentUserId = 2, Status = GameStatus.Complete });

            Assert.False(cell.IsPVPWagering);
            Assert.Equal(Color.white, cell.WageringTierColor);
            Assert.Null(cell.GameCellStroke);
        }
    }
}
