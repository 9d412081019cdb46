using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Dice.Client
{
    /// <summary>
    /// A small pool of audio players for short sounds. A sound is loaded once from Resources (the
    /// path without its extension) and is then named by its handle; each play takes the next
    /// player of the pool in turn, so at most the pool's size of sounds overlap.
    /// </summary>
    public static class AndroidNativeAudio
    {
        private static readonly List<AudioClip> _clips = new List<AudioClip>();
        private static AudioSource[] _pool;
        private static int _nextPlayer;

        public static void makePool(int size)
        {
            var host = new GameObject("AndroidNativeAudio");
            UnityEngine.Object.DontDestroyOnLoad(host);
            _pool = new AudioSource[Math.Max(1, size)];
            for (var i = 0; i < _pool.Length; i++)
            {
                _pool[i] = host.AddComponent<AudioSource>();
            }
        }

        /// <summary>
        /// Hands the callback the new handle, or -1 when there is no such sound.
        /// usePersistentDataPath is not supported: sounds come from the game's Resources.
        /// </summary>
        public static void load(string path, bool usePersistentDataPath, Action<int> onLoaded)
        {
            var resourcePath = Path.ChangeExtension(path, null);
            var clip = Resources.Load<AudioClip>(resourcePath);
            var handle = -1;
            if (clip == null)
            {
                Debug.LogWarning("Failed to load sound [" + path + "]");
            }
            else
            {
                _clips.Add(clip);
                handle = _clips.Count - 1;
            }
            onLoaded(handle);
        }

        /// <summary>
        /// A negative rightVolume means the same as leftVolume; loop is the number of repeats
        /// (-1 forever); rate is the playback speed. Returns the player used, or -1.
        /// </summary>
        public static int play(int handle, float leftVolume, float rightVolume, int priority, int loop, float rate)
        {
            if (_pool == null || handle < 0 || handle >= _clips.Count)
            {
                return -1;
            }
            var player = _nextPlayer;
            _nextPlayer = (_nextPlayer + 1) % _pool.Length;
            var source = _pool[player];
            source.clip = _clips[handle];
            source.volume = rightVolume < 0 ? leftVolume : (leftVolume + rightVolume) / 2;
            source.loop = loop != 0;
            source.pitch = rate;
            source.Play();
            return player;
        }
    }
}
