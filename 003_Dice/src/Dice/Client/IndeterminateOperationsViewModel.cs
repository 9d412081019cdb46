/*
 * Keeps the set of indeterminate operations that are underway, based on domain events, and plays
 * the view's In and Out triggers when the set becomes non-empty or empty.
 */
using System.Collections.Generic;
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;

namespace Dice.Client
{
	public class IndeterminateOperationsViewModel : ViewModel
	{
		private HashSet<IndeterminateOperation> _operations = new HashSet<IndeterminateOperation>();

		protected override void Start()
		{
			base.Start();
			DomainEvents.RegisterDomainEventHandler<IndeterminateOperationChangedEvent>(delegate(IndeterminateOperationChangedEvent evt)
			{
				Debug.Log("Indeterminate " + evt.Operation.CurrentStatus);
				// The count is taken before the change, so triggers fire only on transitions: 0 to
				// 1 plays In, and any positive count to 0 plays Out. Re-adding an operation that
				// is already present leaves the count unchanged and fires nothing.
				int count = _operations.Count;
				if (evt.Operation.CurrentStatus == IndeterminateOperation.Status.Underway)
				{
					_operations.Add(evt.Operation);
				}
				else
				{
					// Any status other than Underway removes the operation; removing one that was
					// never added changes nothing.
					_operations.Remove(evt.Operation);
				}
				RaisePropertyChanged("OperationText", OperationText);
				if (_operations.Count == 0 && count > 0)
				{
					RaiseTrigger("Out");
				}
				else if (_operations.Count == 1 && count == 0)
				{
					RaiseTrigger("In");
				}
			});
		}

		public string OperationText
		{
			get
			{
				string result = null;
				// HashSet order is not defined, so the text comes from whichever operation
				// enumerates first; with no operations the result is null.
				foreach (IndeterminateOperation operation in _operations)
				{
					result = operation.Text;
					break;
				}
				return result;
			}
		}
	}
}
