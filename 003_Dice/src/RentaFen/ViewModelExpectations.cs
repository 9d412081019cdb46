/*
 * Checks in integration tests that a ViewModel raised the expected events. The constructor
 * registers the object as a listener on the ViewModel. Each Add method records a name in both a
 * working set and an original set. Each listener callback removes the matching name from the
 * working set. AssertFulfilled reports the names still left, and Reset refills the working sets
 * from the originals.
 */
using System.Collections.Generic;
using UnityEngine;
using RentaFen;



namespace RentaFen
{
	 public class ViewModelExpectations : IViewModelListener
	{
		public ViewModelExpectations(ViewModel vm)
		{
			vm.AddListener(this);
		}
		
		// Reset the expectations back to the original values
		public void Reset()
		{
			// Copies the originals rather than sharing them, so later removals never change the
			// saved expectations.
			expectedRaiseMessageToChildrenMethodNames = new HashSet<string>(origExpectedRaiseMessageToChildrenMethodNames);
			expectedRaisePropertyChangedNames = new HashSet<string>(origExpectedRaisePropertyChangedNames);
			expectedRaiseTriggerNames = new HashSet<string>(origExpectedRaiseTriggerNames);
		}
		
		public void AddRaiseMessageToChildrenExpectation(string methodName)
		{
			// Both sets are HashSets, so adding the same name twice keeps one entry, and a single
			// raised message meets both.
			origExpectedRaiseMessageToChildrenMethodNames.Add(methodName);
			expectedRaiseMessageToChildrenMethodNames.Add(methodName);
		}
		
		public void AddRaiseTriggerExpectation(string bindingTag)
		{
			origExpectedRaiseTriggerNames.Add(bindingTag);
			expectedRaiseTriggerNames.Add(bindingTag);
		}
		
		public void AddRaisePropetyChangedExpectation(string propertyName)
		{
			origExpectedRaisePropertyChangedNames.Add(propertyName);
			expectedRaisePropertyChangedNames.Add(propertyName);
		}
		
		public void OnRaiseMessageToChildViewModels(string methodName, object data = null)
		{
			// Removing a name that was never expected does nothing, so unexpected events are
			// ignored rather than failing the test.
			expectedRaiseMessageToChildrenMethodNames.Remove(methodName);
		}
		
		public void OnRaiseTrigger(string bindingTag, object data = null)
		{
			expectedRaiseTriggerNames.Remove(bindingTag);
		}
		
		public void OnRaisePropertyChanged(string propertyName, object newValue)
		{
			// A null property name empties every pending property expectation at once.
			if (propertyName == null) {
				expectedRaisePropertyChangedNames.Clear();
			} else {
				expectedRaisePropertyChangedNames.Remove (propertyName);
			}
		}
		
		// Call this at the end of a test to fail if anything's not present
		public void AssertFulfilled()
		{
			// Each leftover name gets its own Fail call. For example, two unmet triggers give two
			// failures.
			foreach (var message in expectedRaiseMessageToChildrenMethodNames) {
				IntegrationTest.Fail("Expected a message called '" + message + "' to be raised to child ViewModels via RaiseMessageToChildViewModels but it wasn't");
			}
			foreach (var message in expectedRaisePropertyChangedNames) {
				IntegrationTest.Fail("Expected a RaisePropertyChange event to be raised on property '" + message + "' but it wasn't");
			}
			foreach (var message in expectedRaiseTriggerNames) {
				IntegrationTest.Fail("Expected a trigger called '" + message + "' to be raised but it wasn't");
			}
		}
		
		private HashSet<string> expectedRaiseMessageToChildrenMethodNames = new HashSet<string>();
		private HashSet<string> expectedRaisePropertyChangedNames = new HashSet<string>();
		private HashSet<string> expectedRaiseTriggerNames = new HashSet<string>();
		private HashSet<string> origExpectedRaiseMessageToChildrenMethodNames = new HashSet<string>();
		private HashSet<string> origExpectedRaisePropertyChangedNames = new HashSet<string>();
		private HashSet<string> origExpectedRaiseTriggerNames = new HashSet<string>();
		
	}
}
