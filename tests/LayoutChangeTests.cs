/*
 * Checks that Dock and RootViewStackVisibility stop reacting to DomainEvents once their game
 * object is destroyed. Each test resets the engine loop, builds the object, and runs one frame so
 * the component starts. It then destroys the object and runs a second frame, raises the event the
 * component follows, and checks that what it would change is as before.
 */
using System;
using Dice.Client;
using Dice.Client.Modules.UI;
using RentaFen;
using TorneVik.Client.Services;
using UnityEngine;
using Xunit;

namespace Dice.Tests
{
    /// <summary>Components that follow the screen layout or the root view, destroyed before a change, on the engine stand-in.</summary>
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
            EngineLoop.RunFrame();
            UnityEngine.Object.Destroy(go);
            // Unity defers Destroy to the end of the frame, so this second frame is needed before
            // the object counts as gone.
            EngineLoop.RunFrame();

            DomainEvents.Raise(new ScreenLayoutChangedEvent { IsLandscape = true });

            // The anchor was set before the Dock was added, so it must still hold.
            Assert.Equal(new Vector2(0.5f, 0.5f), rect.anchorMin);
        }

        [Fact]
        public void DestroyedRootViewStackVisibilityIgnoresALaterRootViewChange()
        {
            EngineLoop.Reset();
            var go = new GameObject("Visibility");
            var renderer = new GameObject("Mesh").AddComponent<MeshRenderer>();
            renderer.transform.SetParent(go.transform);
            go.AddComponent<RootViewStackVisibility>();
            EngineLoop.RunFrame();
            UnityEngine.Object.Destroy(go);
            EngineLoop.RunFrame();

            DomainEvents.Raise(new RootViewChangedEvent { NewView = new GameObject("Top").AddComponent<ViewModel>() });

            Assert.True(renderer.enabled);
        }
    }
}
