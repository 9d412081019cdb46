/*
 * Holds two sprites set from outside and a background image path read from a string dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

namespace Dice.Client.Modules.DiceMasters
{
    public class TowerTierImages
    {
        private string _masterTierBackgroundImagePath;

        private Sprite _tierHeaderAvatar;
        public string MasterTierBackgroundImagePath { get { return _masterTierBackgroundImagePath; } }
        public Sprite TierHeaderAvatar
        {
            get { return _tierHeaderAvatar; }
            set { _tierHeaderAvatar = value; }
        }
        private Sprite _masterTierBackground;
        public Sprite MasterTierBackground
        {
            get { return _masterTierBackground; }
            set { _masterTierBackground = value; }
        }
        public void SetTierBackgroundPath(Dictionary<string, string> values)
        {
            // TryGetValue writes null when the key is absent, so a dictionary without
            // "MasterTowerBackgroundImagePath" clears any path stored earlier.
            values.TryGetValue("MasterTowerBackgroundImagePath", out _masterTierBackgroundImagePath);
        }

    }
}
