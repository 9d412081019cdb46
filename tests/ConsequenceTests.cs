using System;
using System.Collections.Generic;
using System.Reflection;
using Dice.Client;
using Dice.Client.Modules.Game;
using TorneVik.Common;
using TorneVik.Dice.Common;
using UnityEngine;
using Xunit;

namespace Dice.Tests
{
    /// <summary>End-of-match screens given plain finished games, on the engine stand-in.</summary>
    [Collection("Engine")]
    public class ConsequenceTests : IDisposable
    {
        public void Dispose()
        {
            DynamicImages.PlayerTempProfileTexture = null;
            EngineLoop.Reset();
        }

        [Fact]
        public void ScratchersGoToTheOpponentOnlyWhenTheOpponentWon()
        {
            EngineLoop.Reset();
            var game = new Game { Player1 = new PlayerDto { UserId = 1 }, Player2 = new PlayerDto { UserId = 2 }, Status = GameStatus.Complete, WinningPlayerId = 1 };
            game.DevicePlayer = game.Player1;
            // A reward context granting two scratchers, so the flag can only depend on who won.
            typeof(Game).GetField("_endGameRewardContext", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(game, new EndGameRewardContext
            {
                Scratchers = new InventoryAdjustmentDto { Adjustments = new List<LineItemAdjustmentDto> { new LineItemAdjustmentDto { Quantity = 2 } } }
            });
            var screen = new GameObject("Consequence").AddComponent<PVPGameConsequenceViewModel>();
            typeof(PVPGameCompletedViewModel).GetField("_game", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(screen, game);

            Assert.False(screen.OpponentWonScratchers);
            // The same screen is read again after the winner changes, so the test needs
            // OpponentWonScratchers worked out from the game on each read, not stored.
            game.WinningPlayerId = 2;
            Assert.True(screen.OpponentWonScratchers);
        }

        [Fact]
        public void WageringOpponentImageIsNotThePlayersTemporaryPicture()
        {
            EngineLoop.Reset();
            DynamicImages.PlayerTempProfileTexture = new Texture2D(4, 4);
            var screen = new GameObject("WageringConsequence").AddComponent<PVPWageringConsequenceViewModel>();
            var opponentPicture = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            typeof(PVPWageringConsequenceViewModel).GetField("_opponentPicture", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(screen, opponentPicture);

            Assert.Same(opponentPicture, screen.OpponentImage);
        }
    }
}
