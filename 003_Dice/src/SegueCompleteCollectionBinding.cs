/*
 * Waits to deliver a bound collection until the nearest ViewModel on this object or a parent stops
 * transitioning. ReceiveValue stores the collection as pending and starts a wait if the component
 * is active. When the wait ends, ServicePendingData hands the pending value to HandleNewValue and
 * clears it. OnEnable restarts the wait for a value that arrived while the component was inactive.
 */
using System.Collections;
using RentaFen;
using UnityEngine;

public class SegueCompleteCollectionBinding : RentaFen.CollectionBinding
{
	protected bool _waitingForTransition = false;

	protected override void OnEnable()
	{
		if (_pendingValue != null) {
			StartCoroutine(WaitForTransition());
		}
	}

	protected virtual IEnumerator WaitForTransition()
	{
		var vm = gameObject.GetComponentInParent<ViewModel>();
		if(vm != null)
		{
		    _waitingForTransition = true;

		    // hierarchy segue may not be complete, delay here
		    while(vm.IsTransitioningInHierarchy)
		    {
		        yield return null;
		    }

		    _waitingForTransition = false;
		}
		
		ServicePendingData();
	}

	protected override void ServicePendingData()
	{
		if (_waitingForTransition == false && _pendingValue != null) {
			StartCoroutine(HandleNewValue(_pendingValue));
			// Because the value is cleared here, when several waits overlap the first one to
			// finish delivers the latest collection and the others find nothing pending.
			_pendingValue = null;
		}
	}

	protected override void ReceiveValue (object val)
	{
		System.Collections.IEnumerable collection = val as System.Collections.IEnumerable;
		if (collection == null) {
			UnityEngine.Debug.LogWarning ("CollectionBinding is bound to a property that isn't enumerable and will be ignored", this);
		} else {
			_pendingValue = collection;

			// Only wait for transition if it's active
			if(isActiveAndEnabled)
			{
				StartCoroutine(WaitForTransition());
			}
		}
	}
}
