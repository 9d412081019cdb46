/*
 * Shows or hides its GameObject depending on whether any of the listed states is active in the
 * nearest parent ViewModel. It re-checks whenever any ViewModel above it raises a state change,
 * and unsubscribes on destroy.
 */
using UnityEngine;
using RentaFen;

namespace RentaFen
{
	public class StatesActiveBinding : MonoBehaviour
	{
		[Tooltip("Which states must be active in a parent ViewModel for this object to be active? If any of the specified states become active, so will this object. Otherwise, the object will be deactivated.")]
		public string[] activeOnStates;

		/// <summary>
		/// Every ViewModel up the hierarchy is subscribed, so a state change in any of them
		/// triggers a re-check, though only the nearest one decides the result.
		/// </summary>
		ViewModel[] viewModels;

		ViewModel viewModel;

		void Start()
		{
			// Cache the parent ViewModel
			viewModel = GetComponentInParent<ViewModel>();

			if (viewModel == null)
			{
				Debug.LogWarning ("StatesActiveBinding can't find a parent ViewModel to bind to, so will do nothing", this);
			} else
			{
				// The subscriptions are not tied to enable or disable, so the handler keeps
				// running while this object is inactive and can turn it back on.
				viewModels = GetComponentsInParent<ViewModel> ();
				foreach (ViewModel viewModel in viewModels)
				{
					viewModel.OnStateActivationChanged += HandleOnStateActivationChanged;
				}
			}

			UpdateActivation ();
		}

		void OnDestroy()
		{
			// Null when Start found no parent ViewModel, because nothing was subscribed then.
			if (viewModels == null)
			{
				return;
			}

			foreach (ViewModel viewModel in viewModels) {
				viewModel.OnStateActivationChanged-=HandleOnStateActivationChanged;
			}
		}

		void HandleOnStateActivationChanged (ViewModel viewModel, string stateName, bool isActive)
		{
			UpdateActivation ();
		}

		void UpdateActivation()
		{
			// With no ViewModel, the object keeps whatever active state it already had.
			if (viewModel != null) 
			{
				// Something is bound - let's check whether any of our states are active.
				bool activate = viewModel.IsAnyStateActive(activeOnStates,false);
					
				// Update activation based on our match
				this.gameObject.SetActive (activate);
			}
		}
	}
}
