/*
 * Plays a named clip through the AudioManager service when triggered. Nothing plays when audio is
 * disabled in AppConfig or when this component isn't active and enabled.
 */
using Dice.Client;
using UnityEngine;

namespace RentaFen
{
    /// <summary>A trigger binding that plays audio on receiving the trigger</summary>
    public class AudioTriggerBinding : TriggerBinding
    {
        [SerializeField]
        public string _clipName;

        protected override void OnTriggerRaised(object data)
        {
            if (!Dice.Client.AppConfig.IsAudioEnabled || !isActiveAndEnabled)
            {
                return;
            }

            // Without a configured name, the name of any clip on a sibling AudioSource is copied
            // into _clipName, so this lookup happens only once. The AudioSource itself is never
            // played.
            if (string.IsNullOrEmpty(_clipName))
            {
                AudioSource audio = GetComponent<AudioSource>();
                if (audio != null)
                {
                    if (audio.clip != null)
                    {
                        _clipName = audio.clip.name;
                        Debug.LogWarning("AudioTriggerBinding taking clip name from AudioSource but should be cleaned up", this);
                    }
                }
            }
            if (string.IsNullOrEmpty(_clipName))
            {
                Debug.LogWarning("AudioTriggerBinding has no clip name specified so no sound will play even though it was triggered", this);
            }
            else
            {
                // Only the clip name is passed on; finding and playing the clip is left to
                // AudioManager.
                var audioManager = TorneVik.Common.CommonServiceFactory.GetService<AudioManager>();
                audioManager.Play(_clipName);
            }
        }
    }
}
