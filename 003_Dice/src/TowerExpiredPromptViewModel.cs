/*
 * Prompts the player when a DMS tower challenge expires, offering to save progress for a cost or
 * to lose it. OnLoaded subscribes to TowerExpiredEvent and hides the object. An event that arrives
 * while the prompt is hidden and the new user experience is not visible stores the tower,
 * snapshots its indices and transitions in. OnEnable passes the tower to child components. Both
 * actions set IsBusy, raise an Underway indeterminate operation, and call RequestResetDMSGame with
 * a save flag. The callback clears busy, alerts on failure, marks the operation Complete and
 * transitions out.
 */
using UnityEngine;
using TorneVik.Dice.Common;
using System;
using Dice.Client.Modules.Game;
using TorneVik.Common;
using TorneVik.Client.Services;
using Dice.Client.Modules.Localization;
using Dice.Client;
using Dice.Client.Modules.UI;

public class TowerExpiredPromptViewModel : RentaFen.ViewModel 
{
	TowerInfoModel _tower;
	bool _isBusy = false;
	/// <summary>
	/// Both indices are captured when the event arrives, before any reset request can change the
	/// tower's status.
	/// </summary>
	int _currentGameInitialMasterTierIndex = 0;
	int _currentGameInitialMasterIndex = 0;

    public TowerExpiredPromptViewModel()
    {        
    }

    public void OnLoaded()
    {
		DomainEvents.RegisterDomainEventHandler<TowerExpiredEvent>(delegate(TowerExpiredEvent evt)
		{
			// Events are ignored while the prompt is already showing or the new user experience is
			// visible.
			if(gameObject.activeSelf == false && CommonServiceFactory.GetService<NewUserExperienceManager>().IsVisible == false)
			{
				_tower = evt.Tower;
				_currentGameInitialMasterTierIndex = _tower.Status.TierIndex;
				_currentGameInitialMasterIndex = _tower.Status.MasterChallengeIndex;
				RaisePropertyChanged();
				
				// Transition runs after the tower and indices are stored, so the children can
				// receive the tower in OnEnable.
				Transition(null, false);
			}
		});

		// The prompt starts hidden, which also lets the first event pass the activeSelf check.
		gameObject.SetActive(false);
	}

    protected override void OnEnable()
    {
        base.OnEnable();
		
		if(_tower != null)
		{
        	// Sends the tower to every child with a SetTower method. DontRequireReceiver avoids an
        	// error when none has one.
        	BroadcastMessage("SetTower", _tower, SendMessageOptions.DontRequireReceiver);
        }
    }

    public bool IsInteractive
    {
        get
        {
            // Always false.
            return false;
        }
    }

	public bool IsBusy
	{
		get { return _isBusy;}
		set { 
			_isBusy = value; 
			RaisePropertyChanged("IsBusy", IsBusy);
		}
	}

	public string SaveProgressText
	{
		get
		{
			// A cost of 0 shows the save label followed by the localized "Free".
			if(_tower.Status.ExpirationCost == 0)
			{
				return string.Format("{0} {1}", 
				                     LocalizationManager.GetString("DMSTowerSaveProgressButtonLabel", "Save Progress", "Shown on button to offer the ability to save progress for a cost"),
				                     LocalizationManager.GetString("Free", "Free", "Shown after text on buttons when an action can be taken without cost"));
			}

			string costString = CommodityStringHelper.GetSprite(_tower.Status.ExpirationCostKey);

			// For example, a cost of 50 gives the label, a space, then "50" directly followed by
			// the cost sprite.
			return string.Format("{0} {1}{2}", LocalizationManager.GetString("DMSTowerSaveProgressButtonLabel", "Save Progress", "Shown on button to offer the ability to save progress for a cost"), _tower.Status.ExpirationCost,costString);
		}
	}

	public void LoseProgress()
	{
		IsBusy = true;

		IndeterminateOperation op = new IndeterminateOperation() {
			CurrentStatus = IndeterminateOperation.Status.Underway,
			Text = LocalizationManager.GetString("LosingProgressMessage", "Refreshing DMS Tower...", "Shown as indeterminate progress message while losing progress on DMS tower")
		};
		
		DomainEvents.Raise(new IndeterminateOperationChangedEvent() { Operation = op });

		// The false flag asks for a reset without saving progress.
		CommonServiceFactory.GetService<TowersManager>().RequestResetDMSGame(_tower, false, delegate(bool success)
		{
			IsBusy = false;
			if(!success)
			{
				DomainEvents.Raise(new AlertEvent()
				{
					Title = LocalizationManager.GetString("DMSLoseProgressError", "Unable to Reset Progress", "This message is called when an error is recieved while trying to reset a DMS game after a loss"), 
					Message = LocalizationManager.GetString("DMSLoseProgressErrorMessage", "We ran into an error while resetting the tower. Please try again in a moment.", "This message is called when an error is recieved while trying to reset a DMS game after a loss")
				});
			}
			else
			{
				// Children are told the tower position changed only after a successful reset.
				BroadcastMessage("OnTowerPositionChanged", SendMessageOptions.DontRequireReceiver);
			}

			// The operation is completed on both outcomes, so the progress indicator always
			// clears.
			op.CurrentStatus = IndeterminateOperation.Status.Complete;
			
			DomainEvents.Raise(new IndeterminateOperationChangedEvent() { Operation = op });

			TransitionOut(false);
		});
	}

	public void SaveProgress()
	{
		IsBusy = true;

		int cost = _tower.Status.ExpirationCost;
		string costKey = _tower.Status.ExpirationCostKey;

		int inventory;
		int required;

		// Only enforce a cost if there is one and a cost key is set
		if(cost > 0 && costKey != null)
		{

			inventory = CommonServiceFactory.GetService<InventoryService>().Inventory.GetQuantity(costKey);
			required = cost;
			// For example, with 30 in inventory and a cost of 50, the shortfall of 20 is passed to
			// the insufficient-inventory prompt.
			if(inventory < required)
			{
				// Busy is cleared before returning, because no request is sent and no progress
				// indicator was raised.
				IsBusy = false;

				InsufficientInventoryViewModel.Show(
					required - inventory,
				    _tower.Status.ExpirationCostKey, 
				    LocalizationManager.GetString("InsufficientDMSSaveProgressInventoryAction", "save this game's progress", "Shown as the action text when the user doesn't have enough inventory to save progress on a DMS game"),
				    "BonusRollStore"
				);

				return;
			}
		}
		
		IndeterminateOperation op = new IndeterminateOperation() {
			CurrentStatus = IndeterminateOperation.Status.Underway,
			Text = LocalizationManager.GetString("SavingProgressMessage", "Saving Progress...", "Shown as indeterminate progress message while saving progress on DMS tower")
		};
		
		DomainEvents.Raise(new IndeterminateOperationChangedEvent() { Operation = op });

		// The true flag asks the reset to keep progress.
		CommonServiceFactory.GetService<TowersManager>().RequestResetDMSGame(_tower, true, delegate(bool success)
		{
			IsBusy = false;

			if(!success)
			{
				DomainEvents.Raise(new AlertEvent()
				{
					Title = LocalizationManager.GetString("DMSSaveProgressErrorTitle", "Unable to Save Progress", "This message is shown when there is a server error while the user is attempting to save his progress on an expired DMS challenge"), 
					Message = LocalizationManager.GetString("DMSSaveProgressErrorMessage", "There was a problem on our servers while saving your progress. Please try again soon.", "This message is shown when there is a server error while the user is attempting to save his progress on an expired DMS challenge")
				});
				op.CurrentStatus = IndeterminateOperation.Status.Complete;
				
				DomainEvents.Raise(new IndeterminateOperationChangedEvent() { Operation = op });
				
				TransitionOut(false);
			}
			else
			{
				// locally decrement it
				// only reduce if the cost was a valid cost
				if(cost > 0 && costKey != null)
				{
					// Inventory is reduced locally only after the server reports success, using
					// the same cost check as the inventory test.
					CommonServiceFactory.GetService<InventoryService>().AdjustInventoryLocally(costKey, -cost);
				}

				op.CurrentStatus = IndeterminateOperation.Status.Complete;
				
				DomainEvents.Raise(new IndeterminateOperationChangedEvent() { Operation = op });
				
				TransitionOut(false);
			}
		});
	}

	public int CurrentGameInitialMasterTierIndex
	{
		get
		{
			return _currentGameInitialMasterTierIndex;
		}
	}

	public int CurrentGameInitialMasterIndex
	{
		get
		{
			return _currentGameInitialMasterIndex;
		}
	}
}
