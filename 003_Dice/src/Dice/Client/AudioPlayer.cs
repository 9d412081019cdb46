/*
 * Plays clips on one AudioSource, looked up by the asset name of each clip handed to the
 * constructor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dice.Client
{

    public class AudioPlayer : IAudioPlayer
    {

        AudioSource _source;
        private Dictionary<string, AudioClip> _clipsByName = new Dictionary<string, AudioClip>();

        public AudioPlayer(AudioSource source, AudioClip[] clips)
        {
            _source = source;
            foreach(AudioClip clip in clips)
            {
                // Null entries in the serialized array are skipped, and when clips share a name
                // the last one wins.
                if (clip != null)
                {
                    _clipsByName[clip.name] = clip;
                }
            }
        }


        public void PlayFile(string soundName)
        {
            AudioClip clip = null;
            if (_clipsByName.TryGetValue(soundName, out clip))
            {
                // PlayOneShot lets overlapping sounds play without cutting one another off.
                _source.PlayOneShot(clip);
            }
            else
            {
                // An unknown name only logs a warning, and nothing is played.
                Debug.LogWarning("Failed to find audo clip named [" + soundName + "] to play");
            }
        }
    }
}
