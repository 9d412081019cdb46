using System;
using Dice.Client;
using TorneVik.Client.Services;
using UnityEngine;
using Xunit;

namespace Dice.Tests
{
    /// <summary>Components that follow the screen layout, destroyed before a layout change, on the engine stand-in.</summary>
    [Collection("Engine")]
    public class LayoutChangeTests : IDisposable
    {
        public void Dispose()
        {
            EngineLoop.Reset();
        }

        [Fact]
        public void DestroyedDockIgnoresALaterLayoutChange()
        {
            EngineLoop.Reset();
            var go = new GameObject("Docked");
            var rect = go.AddComponent<RectTransform>();
            rect.anchorMin = new Vector2(0.5f, 0.5f);
            go.AddComponent<Dock>();
            // Runs one frame, so the Dock has been through a frame before it is destroyed.
            EngineLoop.RunFrame();
            UnityEngine.Object.Destroy(go);
            // Destroy takes effect at the end of a frame, so a second frame runs before the event
            // is raised.
            EngineLoop.RunFrame();

            DomainEvents.Raise(new ScreenLayoutChangedEvent { IsLandscape = true });

            // The anchor still holds the value set before the event.
            Assert.Equal(new Vector2(0.5f, 0.5f), rect.anchorMin);
        }
    }
}
