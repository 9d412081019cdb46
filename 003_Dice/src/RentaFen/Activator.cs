/*
 * Keeps each registered view model's GameObject active or inactive to match ShouldBeActive and,
 * where listed, its activateStates. A view model is re-evaluated when it reports a state change
 * and again every LateUpdate. One whose evaluation throws is logged and dropped. Objects with a
 * Segue component switch through Transition or TransitionOut instead of SetActive.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RentaFen
{
	public class Activator : MonoBehaviour, IActivator
	{
		List<ViewModel> viewModels = new List<ViewModel>();
		
		public void RegisterViewModel(ViewModel vc)
		{
			// Only view models that use managed activation or list activateStates are tracked.
			// Contains stops a repeat registration from subscribing the handler twice.
			if (vc.managedActivation || vc.activateStates.Length > 0)
			{
				if (!viewModels.Contains(vc))
				{
					viewModels.Add(vc);
					vc.OnStateActivationChanged += HandleViewModelStateChange;
					UpdateActivation(vc);
				}
			}
		}
		
		public void UnregisterViewModel(ViewModel vc)
		{
			viewModels.Remove(vc);
			vc.OnStateActivationChanged -= HandleViewModelStateChange;
		}
		
		void HandleViewModelStateChange(ViewModel viewModel, string stateName, bool isActive)
		{
			UpdateActivation(viewModel);
		}
		
		void LateUpdate()
		{
			// Failing view models are collected and removed after the loop, so the list does not
			// change while it is being indexed.
			List<ViewModel> viewModelsToRemove = null;
			for (int i = 0; i < viewModels.Count; ++i)
			{
				try
				{
					UpdateActivation(viewModels[i]);
				} catch (System.Exception ex) {
					Debug.LogWarning("Exception activating view model: " + ex, viewModels[i]);
					if (viewModelsToRemove == null)
						viewModelsToRemove = new List<ViewModel>();
					viewModelsToRemove.Add(viewModels[i]);
				}
			}
			
			if (viewModelsToRemove != null)
			{
				for (int i = 0; i < viewModelsToRemove.Count; ++i)
				{
					viewModels.Remove(viewModelsToRemove[i]);
				}
			}
		}
		
		void OnLevelWasLoaded()
		{
			viewModels.Clear();
		}
		
		void UpdateActivation(ViewModel vc)
		{
			bool shouldBeActive = vc.ShouldBeActive;
			
			// An active view model stays active only if one of its listed states is active. An
			// empty list leaves ShouldBeActive unchanged.
			if (shouldBeActive && vc.activateStates != null && vc.activateStates.Length > 0)
			{
				shouldBeActive = vc.IsAnyStateActive(vc.activateStates, true);
			}
			
			if (shouldBeActive != vc.gameObject.activeSelf)
			{
				var segue = vc.GetComponent<Segue>();
				if (shouldBeActive)
				{
					if (segue == null)
					{
						vc.gameObject.SetActive(shouldBeActive);
					}
					else
					{
						// A running transition is left alone so later frames do not restart it.
						if (!vc.IsTransitioning)
						{
							vc.Transition(null, false);
						}
					}
				}
				else
				{
					if (segue == null)
					{
						vc.gameObject.SetActive(false);
					}
					else
					{
						if (!vc.IsTransitioning)
						{
							vc.TransitionOut(false);
						}
					}
				}
			}
		}
	}
}
