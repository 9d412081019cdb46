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
