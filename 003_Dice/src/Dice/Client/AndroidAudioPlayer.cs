/*
 * Plays sounds through the Android native audio plugin and caches one native handle per file name
 * once it has loaded. The first play of a name waits for an asynchronous load, and later plays
 * reuse the cached handle.
 */
using System;
using System.Collections.Generic;

namespace Dice.Client
{

    public class AndroidAudioPlayer : IAudioPlayer
    {
        private Dictionary<string, int> _nativeFileHandles = new Dictionary<string, int>();

        public AndroidAudioPlayer()
        {
            // Preload 2 players.
            AndroidNativeAudio.makePool(2);
        }

        public void PlayFile(string soundName)
        {
            // Names without an extension default to WAV, so "click" becomes "click.wav"; that
            // extended name is also the cache key.
            if (!soundName.Contains("."))
            {
                soundName += ".wav";
            }
            GetFileHandle(soundName, (handle) => {
                AndroidNativeAudio.play(handle, 1.0f, -1.0f, 1, 0, 1.0f);
            });
        }

        private void GetFileHandle(string soundName, Action<int> fileHandler)
        {
            int handle = -1;
            // A cached handle plays at once; otherwise the file is loaded from the NativeAudio
            // folder, and its handle is stored before playing.
            if (_nativeFileHandles.TryGetValue(soundName, out handle))
            {
                fileHandler(handle);
            }
            else
            {
                // Preload async...
                AndroidNativeAudio.load("NativeAudio/" + soundName, false, (newHandle) =>
                {
                    _nativeFileHandles[soundName] = newHandle;
                    fileHandler(newHandle);
                });
            }
        }

    }
}
