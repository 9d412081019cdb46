using System;
using TorneVik.Common;

namespace Dice.Client {

	/// <summary>
	/// Every access returns one shared time-seeded System.Random instance.
	/// </summary>
	public class UnityRandomImpl : IRandom {
		private static readonly System.Random sharedRandom = new System.Random();

		public System.Random Random {
			get {
				return sharedRandom;
			}
		}
	}
}
