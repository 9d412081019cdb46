using UnityEngine;
using TorneVik.Common;

namespace Dice.Client
{
    /// <summary>
    /// Shows registered sound names through the Android native player.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class AudioManager : MonoBehaviour
    {
        [SerializeField]
        private AudioClip[] _clips;
        private IAudioPlayer _player;

        private void Awake()
        {
            // The native player is created in Awake, so it exists before other objects use this
            // manager through the service factory.
            _player = new AndroidAudioPlayer();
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
