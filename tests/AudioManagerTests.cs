using System;
using System.Reflection;
using Dice.Client;
using UnityEngine;
using Xunit;

namespace Dice.Tests
{
    /// <summary>The audio manager off Android, on the engine stand-in (a Linux player).</summary>
    [Collection("Engine")]
    public class AudioManagerTests : IDisposable
    {
        public void Dispose()
        {
            EngineLoop.Reset();
        }

        [Fact]
        public void OffAndroidTheNativeAndroidPlayerIsNotMade()
        {
            EngineLoop.Reset();
            var go = new GameObject("Audio");
            // While the object is inactive, AudioManager's Awake is held back until
            // SetActive(true), so the clip list set by reflection is in place first.
            go.SetActive(false);
            go.AddComponent<AudioSource>();
            var manager = go.AddComponent<AudioManager>();
            typeof(AudioManager).GetField("_clips", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, new[] { Resources.Load<AudioClip>("roll") });
            go.SetActive(true);

            manager.Play("roll");

            Assert.Null(GameObject.Find("AndroidNativeAudio"));
        }
    }
}
