/*
 * Provides a base view model for one cell in a buddy picker, plus a model that wraps a
 * PvPWageringBuddy. Awake registers the cell's command handlers and fetches
 * SelectBuddiesChallengeManager. Start then uses that manager, and subclasses override the empty
 * virtual hooks to select a buddy and fill the picture, frame and dice sprites.
 */
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using TorneVik.Dice.Common;

public class SelectBuddyCellPVPWageringModel
{
	public PvPWageringBuddy buddy { get; private set; }

	public SelectBuddyCellPVPWageringModel(PvPWageringBuddy buddy)
	{
		this.buddy = buddy;
	}
}

public class SelectBuddyCellViewModel : RentaFen.ViewModel
{
	protected SelectBuddiesChallengeManager _selectBuddiesChallengeManager;
	protected Sprite _buddyPicture;
	protected Sprite _buddyVanityFrame;
	protected Sprite _vanityDicePicture;

	public SelectBuddyCellViewModel() { }

	public Sprite BuddyPicture
	{
		get
		{
			return _buddyPicture;
		}
	}

	public Sprite BuddyVanityFrame
	{
		get
		{
			return _buddyVanityFrame;
		}
	}
	
	public Sprite VanityDicePicture
	{
		get
		{
			return _vanityDicePicture;
		}
	}

	void Awake()
	{
		CommandHandlers.RegisterCommandHandlers(this);
		_selectBuddiesChallengeManager = TorneVik.Common.CommonServiceFactory.GetService<SelectBuddiesChallengeManager>();
	}

	protected override void Start()
	{
		base.Start();
		// The manager is null if the service lookup in Awake found nothing, so the reset is
		// skipped then. Otherwise every cell that starts clears the shared BuddySelected flag.
		if (_selectBuddiesChallengeManager != null)
		{
			_selectBuddiesChallengeManager.BuddySelected = false;
		}

	}

	public virtual void SelectBuddy() { }

	protected virtual void UpdateBuddyVanityFrame() { }
	
	protected virtual void UpdateBuddyVanityDice() { }

	protected virtual void UpdateBuddyPicture() { }
}
