/*
 * Fixed device checks: IsCrippledDevice and IsIPad both always return false, so any branches on
 * them take the false path.
 */
namespace Dice.Client
{
    using TorneVik.Common;
    using UnityEngine;

    public class DeviceQualityManager
    {
        public static bool IsCrippledDevice
        {
            get { return false; }
        }
        public static bool IsIPad
        {
            get
            {
                return false;
            }
        }
	}
}
