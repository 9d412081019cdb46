/*
 * Stores DateTime values in PlayerPrefs as round-trip "o" strings and parses them back with
 * RoundtripKind, so the Kind survives.
 */
using System;
using UnityEngine;
namespace Dice.Client
{
	public static class PlayerPrefsExtras
	{
		public static DateTime GetDateTime(string key, DateTime defaultValue)
		{
			var returnValue = defaultValue;

			var stringValue = PlayerPrefs.GetString(key, string.Empty);
			// A missing or empty key yields defaultValue, while a malformed string makes
			// DateTime.Parse throw.
			if (!string.IsNullOrEmpty(stringValue))
				returnValue = DateTime.Parse(stringValue, null, System.Globalization.DateTimeStyles.RoundtripKind);

			return returnValue;
		}

		public static void SetDateTime(string key, DateTime val)
		{
			PlayerPrefs.SetString(key, val.ToString("o"));
		}


	}
}
