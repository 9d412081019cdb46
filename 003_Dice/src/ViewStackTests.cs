/*
 * Integration test for RootViewStack that pushes each entry of views in turn and then pops one
 * view. It then pops back to the first view and checks that no view above it had
 * OnWillTransitionIn called during that unwind. Each stack operation is followed by a fixed
 * two-second wait before its asserts run.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

using RentaFen;
using TorneVik.Common;

public class ViewStackTests : MonoBehaviour {
	/// <summary>
	/// Needs at least one entry, since First() throws on an empty array.
	/// </summary>
	public TestViewModel[] views;

	IEnumerator Start()
	{
		yield return null;

		foreach (var view in views)
		{
			yield return PushView(view);
		}

		yield return PopTest();

		var rootStack = CommonServiceFactory.GetService<RootViewStack>();

		yield return new WaitForSeconds(2);

		foreach (var view in views)
		{
			// Clears the flags set during the pushes, so only calls made by the Pop(popTo) below
			// are seen.
			view.onWillTransitionInRan = false;
		}

		rootStack.Pop(views.First());

		yield return new WaitForSeconds(2);

		IntegrationTest.Assert(rootStack.Current == views.First(), "View stack Pop(popTo) is broken.");

		for (int i = 1; i < views.Length; i++)
		{
			IntegrationTest.Assert(!views[i].onWillTransitionInRan, "View model method OnWillTransitionIn was called during a Pop(popTo) unstacking.");
		}

		IntegrationTest.Pass();
	}

	IEnumerator PushView(TestViewModel view)
	{
		var rootStack = CommonServiceFactory.GetService<RootViewStack>();
		rootStack.Push(view, false, true);

		yield return new WaitForSeconds(2);

		IntegrationTest.Assert(rootStack.Current == view, "View stack pushing is broken.");
	}

	IEnumerator PopTest()
	{
		var rootStack = CommonServiceFactory.GetService<RootViewStack>();

		ViewModel view = rootStack.Current;
		int count = rootStack.Count;
		rootStack.Pop();

		yield return new WaitForSeconds(2);

		IntegrationTest.Assert(rootStack.Current != view, "View stack pop did nothing.");
		// Count must drop by exactly one; for example, 3 pushed views leave 2.
		IntegrationTest.Assert(rootStack.Count == count - 1, "View stack popped an incorrect number of times.");
	}
}
