using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorneVik.Dice.Common;

/// <summary>
/// Drives a FadeStack through three data sets (20 items, 4 items and none) via the bound TestItems
/// property.
/// </summary>
public class FadeStackTest : RentaFen.ViewModel
{
	protected override void Start ()
	{
		base.Start ();
		// Runs as a coroutine because each step waits for the FadeStack to react over frames.
		StartCoroutine (RunTests ());
	}

	private SuggestedUser[] _users;
	public FadeStack fadeStack;

	private IEnumerator RunTests ()
	{
		// Populate normal stack size data set
		_users = new SuggestedUser[20];
		for (int i = 0; i < _users.Length; i++)
		{
			_users [i] = new SuggestedUser ()
			{
				Name = i.ToString ()
			};
		}

		// Ensure that FadeStack has set up for this data set before checking Current hasn't changed 
		// relative to Collator/ServerSide Randomization.
		yield return null;

		// Force an update on the stack datasource
		RaisePropertyChanged ("TestItems", TestItems);

		// let the stack work through the data
		yield return new UnityEngine.WaitForSeconds (1.0f);

		{
			// Checks after two 1-second waits that the stack has loaded the 20-item set.
			IntegrationTest.Assert (fadeStack.HasValuesRemaining, "FadeStack should have values remaining on setup.");

			yield return new UnityEngine.WaitForSeconds (1.0f);
			// Cycle through the stack data
			HashSet<string> shown = new HashSet<string> ();  // track the unique names (ids) shown
			// Pops must come out in array order: the item at index i must be Current before the
			// i-th Pop.
			SuggestedUser oldCurrent = (fadeStack.Current as SuggestedUserViewModel).SuggestedUser;
			// The HashSet also catches repeats, which the index check alone would report less
			// clearly.
			for (int i = 0; i < _users.Length; i++)
			{
				IntegrationTest.Assert (fadeStack.HasValuesRemaining, "FadeStack should not be empty after Pop() on some data.");
				IntegrationTest.Assert (!shown.Contains (oldCurrent.Name), "Data Name: " + oldCurrent.Name + ": FadeStack has shown data that was previously shown.");
				// hang on to Current and track that it is shown
				shown.Add (oldCurrent.Name);
				// Verify that the data is what I expect
				IntegrationTest.Assert (oldCurrent == _users [i], "Pop #" + i + " on the FadeStack is not the correct item.");

				// move the data along to the next piece
				fadeStack.Pop ();

				// Give the FadeStack a moment to update
				yield return null;

				// once all the data is gone, no need to check Current
				if (i != (_users.Length - 1))
				{
					// verify that a new Current is in effect
					IntegrationTest.Assert (!(oldCurrent == (fadeStack.Current as SuggestedUserViewModel).SuggestedUser), "FadeStack has not popped data when Pop() was called. The repeating data was: " + oldCurrent.Name);
					// Not read after the last Pop, since Current may be null once the stack is
					// empty.
					oldCurrent = (fadeStack.Current as SuggestedUserViewModel).SuggestedUser;
				}
			}
		}

		// done popping
		IntegrationTest.Assert (!fadeStack.HasValuesRemaining, "FadeStack should be empty after Pop() all the data.");

		// DO IT AGAIN!! But with a smaller set.  This will test the smooth creation of new stack items.
		// See Game Station's mini items under the events tab to worry about testing under this situation.
		_users = new SuggestedUser[4];  // Below stack size
		// Four items is below the stack size, so the stack must cope with fewer items than slots.
		for (int i = 0; i < _users.Length; i++)
		{
			_users [i] = new SuggestedUser ()
			{
				Name = i.ToString ()
			};
		}

		// Ensure that FadeStack has set up for this data set before checking Current hasn't changed 
		// relative to Collator strategy.
		yield return null;

		// Force an update on the stack datasource
		RaisePropertyChanged ("TestItems", TestItems);

		// let the stack finish it's work
		yield return new UnityEngine.WaitForSeconds (1.0f);

		{
			// Start checking data precisely
			IntegrationTest.Assert (fadeStack.HasValuesRemaining, "Data Set below stack size: FadeStack should have values remaining on setup.");

			yield return new UnityEngine.WaitForSeconds (1.0f);
			// Cycle through the stack data
			HashSet<string> shown = new HashSet<string> ();
			SuggestedUser oldCurrent = (fadeStack.Current as SuggestedUserViewModel).SuggestedUser;
			for (int i = 0; i < _users.Length; i++)
			{
				IntegrationTest.Assert (fadeStack.HasValuesRemaining, "Data Set below stack size: FadeStack should not be empty after Pop() on some data.");
				IntegrationTest.Assert (!shown.Contains (oldCurrent.Name), "Data Set below stack size: Data Name: " + oldCurrent.Name + ": FadeStack has shown data that was previously shown.");
				// hang on to Current and track that it is shown
				shown.Add (oldCurrent.Name);
				// Verify that the data is what I expect
				IntegrationTest.Assert (oldCurrent == _users [i], "Data Set below stack size: Pop #" + i + " on the FadeStack is not the correct item.");

				// move the data along to the next piece
				fadeStack.Pop ();

				// Give the FadeStack a moment to update
				yield return null;

				// once all the data is gone, no need to check Current
				if (i != (_users.Length - 1))
				{
					// verify that a new Current is in effect
					IntegrationTest.Assert (!(oldCurrent == (fadeStack.Current as SuggestedUserViewModel).SuggestedUser), "Data Set below stack size: FadeStack has not popped data when Pop() was called. The repeating data was: " + oldCurrent.Name);
					oldCurrent = (fadeStack.Current as SuggestedUserViewModel).SuggestedUser;
				}
			}
		}

		// done popping
		IntegrationTest.Assert (!fadeStack.HasValuesRemaining, "Data Set below stack size: FadeStack should be empty after Pop() all the data.");

		/// DO IT AGAIN!!! Empty our data source completely to ensure that the queue will empty.
		_users = new SuggestedUser[0];

		// Ensure that FadeStack has set up for this data set before checking Current hasn't changed 
		// relative to Collator strategy.
		yield return null;

		// Force an update on the stack datasource
		RaisePropertyChanged ("TestItems", TestItems);

		// let the stack finish it's work
		yield return new UnityEngine.WaitForSeconds (1.0f);

		{
			// Start checking data precisely
			IntegrationTest.Assert (!fadeStack.HasValuesRemaining, "Data Set Empty test: FadeStack should not have values remaining on setup.");

			yield return new UnityEngine.WaitForSeconds (1.0f); // Give the Current a moment to update
			// An empty source must leave Current null, not holding the last item of the previous
			// set.
			IntegrationTest.Assert (fadeStack.Current == null, "Data Set empty test: FadeStack should have null Current on empty data set.");

			// Cycle through the stack data
			for (int i = 0; i < _users.Length; i++)
			{
				// The loop body never runs for a zero-length array; only the assert after it has
				// effect.
				IntegrationTest.Assert (fadeStack.HasValuesRemaining, "Data Set empty test: FadeStack should be empty after Pop() on some data.");
				fadeStack.Pop ();
			}
		}

		// done popping
		IntegrationTest.Assert (!fadeStack.HasValuesRemaining, "Data Set below empty test: FadeStack should be empty after Pop() all the data.");

        IntegrationTest.Pass();
    }

	public IEnumerable TestItems
	{
		get
		{
			// Recomputed on every read, so it always reflects whichever _users array is current
			// when the change is raised.
			return _users.Select (user => (object)user);
        }
	}

	public void OnSuggestionDrag ()
	{

	}

	public void Reset ()
	{

	}
}
