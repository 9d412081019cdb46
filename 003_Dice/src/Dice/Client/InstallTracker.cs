using UnityEngine;

using TorneVik.Common;

namespace Dice.Client
{
	/// <summary>
	/// Uses native code to determine whether we're an existing user who is updating from Dice torneVik
	/// </summary>
	public class InstallTracker : MonoBehaviour
	{
		private static DeviceUserDto _migratedUser;

		/// <summary>
		/// Reads the flag before migrating, so a migration done during this Awake still counts as
		/// installed.
		/// </summary>
		void Awake()
		{
			bool wasMigrated = NativeMigrator.HasMigratedAccount;
			_migratedUser = NativeMigrator.MigrateAccountIfNeeded();

			Cymetec.CymetecPlatform.AppIsInstalled = () =>
			{
				bool result = wasMigrated || _migratedUser != null;
				Debug.Log("InstallTracker returning " + result);
				return result;
			};
		}

		public static DeviceUserDto MigratedUser { get { return _migratedUser; } }
	}
}
