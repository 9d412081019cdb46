using UnityEngine;
using TorneVik.Common;

namespace Dice.Client
{
    /// <summary>
    /// Plays registered sound names through the Android native player on Android, else through the
    /// serialized clips on the required AudioSource.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class AudioManager : MonoBehaviour
    {
        [SerializeField]
        private AudioClip[] _clips;
        private IAudioPlayer _player;

        private void Awake()
        {
            // The player is created in Awake, so it exists before other objects use this manager
            // through the service factory: the native player on Android, else the clip player.
            if (Application.platform == RuntimePlatform.Android)
                _player = new AndroidAudioPlayer();
            else
                _player = new AudioPlayer(GetComponent<AudioSource>(), _clips);
        }

        void Start()
        {
            CommonServiceFactory.Register(this);
        }

        public void Play(string soundName)
        {
            _player.PlayFile(soundName);
        }
    }
}
