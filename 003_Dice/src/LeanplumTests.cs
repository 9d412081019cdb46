/*
 * Checks that a UserAttributes built from a dictionary of int, float and string values keeps those
 * values. It checks them directly, then again after an asynchronous save to local storage and a
 * read back inside the save callback. It then sets an is_test profile property on DiceAnalytics
 * and waits three seconds of scaled time before passing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dice.Client;
using Dice.Client.Analytics;
using Dice.Client.LocalDtos;
using TorneVik.Client.Services;
using TorneVik.Common;
using UnityEngine;
using Random = UnityEngine.Random;

public class LeanplumTests : MonoBehaviour
{
	IEnumerator Start()
	{
		yield return TestAuthentication.LoginAsUnitTester();
		
		var attributes = new Dictionary<string, object>(){
			{ "SomeInt", 3 },
			{ "SomeFloat", 3.5f },
			{ "SomeString", "foo" },
			{ "AnotherInt", 3 },
			{ "AnotherFloat", 3.5f },
			{ "AnotherString", "foo" },
		};

		var persistentAttributes = new UserAttributes(attributes);
		
		VerifyAttributes(attributes, persistentAttributes.Attributes);
		
		var hasLoaded = false;
		LocalStorage.SaveObjectAsync("UnitTestAttributes.dat", persistentAttributes, delegate
		{
			var attr = LocalStorage.GetObject<UserAttributes>("UnitTestAttributes.dat");
			IntegrationTest.Assert(attr != null, "Should have loaded persisted attributes");
			
			VerifyAttributes(attributes, attr.Attributes);
			hasLoaded = true;
		});
		
		yield return new WaitWhile(() => !hasLoaded);

		CommonServiceFactory.GetService<DiceAnalytics>().SetProfileProperty("is_test", "42", true);

		yield return new WaitForSeconds(3);

		IntegrationTest.Pass();
	}

	/// <summary>
	/// Compares counts, then each key and value using Equals on the boxed values. Equals is
	/// type-sensitive: a boxed 3 read back as 3L or 3.0 would not match, so the round trip must
	/// keep each value's type.
	/// </summary>
	void VerifyAttributes(Dictionary<string, object> orig, Dictionary<string, object> suspicious)
	{
		IntegrationTest.Assert(suspicious != null, "Attributes should not be null");
		IntegrationTest.Assert(orig.Count == suspicious.Count, "Should be " + orig.Count + " attributes");
		
		foreach (var att in orig)
		{
			IntegrationTest.Assert(suspicious.ContainsKey(att.Key), "Attributes should contain " + att.Key);
			IntegrationTest.Assert(suspicious[att.Key].Equals(att.Value),
				"Attributes should have " + att.Value + " for " + att.Key + " but has " + suspicious[att.Key] + " instead");
		}
	}
}
