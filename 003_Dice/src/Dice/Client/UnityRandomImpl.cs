using System;
using TorneVik.Common;

namespace Dice.Client {

	/// <summary>
	/// Every access creates a new time-seeded System.Random instance.
	/// </summary>
	public class UnityRandomImpl : IRandom {
		public System.Random Random {
			get {
				return new System.Random();
			}
		}
	}
}
