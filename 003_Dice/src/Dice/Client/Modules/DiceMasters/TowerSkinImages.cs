/*
 * Holds no state; its constructor and ResetTowerImages do nothing.
 */
using UnityEngine;

namespace Dice.Client.Modules.DiceMasters
{
    public class TowerSkinImages
    {

        public TowerSkinImages()
        {
        }

        public void ResetTowerImages()
        {
        }
    }
}
