/*
 * Shows one player's dice as sprites and plays the per-die roll animations. PlayerRolled accepts
 * only events whose IsDevicePlayer flag matches this instance. It stores the die skin and roll
 * values, then raises property changes either at once or after a reroll delay. For the device
 * player, held-dice state comes from a separate PlayerHeldDiceChangedEvent subscription. The
 * sprite getters read that state together with the rolls and skin. OnEnable resets the first-roll
 * flag, so the first roll after enabling updates the sprites with no delay.
 */
using RentaFen;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

public class PlayerRollsViewModel : ViewModel {

	[SerializeField] protected bool _isDevicePlayer;
	[SerializeField] protected bool _activateOnRolled;
	/// <summary>
	/// Zero makes every roll update immediately. Otherwise every roll after the first one since
	/// enabling waits this many seconds before the sprites change.
	/// </summary>
	[SerializeField] protected float _rerollDelaySeconds;
	[SerializeField] protected bool _isTutorial;
	
	protected DieSkinHolder _dieSkin;
	protected bool _isFirstRoll;
	protected bool _isRolling;
	protected PlayerRolledEvent _prevEvent;
	/// <summary>
	/// Replaced by the event's own array on each roll. DieTexture1 to DieTexture5 index 0 to 4
	/// without bounds checks, so any array assigned here needs at least five entries.
	/// </summary>
	protected int[] _rolls = new int[5];
	protected bool[] _diceHeld = new bool[5];
	/// <summary>
	/// Seconds before RollComplete is invoked after an opponent roll.
	/// </summary>
	protected float _opponentRollDuration = 4.0f;
	
	private void Awake()
	{
		if(_isDevicePlayer)
		{
			// Subscribed only on the device player's instance. The tutorial flag must match, so
			// tutorial and regular boards never take each other's held state.
			DomainEvents.RegisterDomainEventHandler<PlayerHeldDiceChangedEvent>((evt) => {
				if(evt.isTutorial == _isTutorial)
				{
					_diceHeld = evt.DiceHeld;
					RaisePropertyChanged();
				}
			});
		}
		if(_activateOnRolled)
		{
			// Starts hidden unless this is the tutorial; PlayerRolled calls Transition to show it
			// on a roll.
			if(!_isTutorial)
				gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Picks which board service to compare against: the DMS board, then the tournament board for
	/// tournament or fast-play games, then the tutorial board when this instance's own tutorial
	/// flag is set, else the PVP board. It returns true and hides this object only when that board
	/// is active, holds a different GameId, and this object is active. It returns false when the
	/// board is missing, has no game, is inactive, or holds the same game.
	/// </summary>
	private bool CheckIsDifferentGame(PlayerRolledEvent evt)
	{
		if(evt.Game.IsDms)
		{
			var dmsGameboard = CommonServiceFactory.GetService<DMSGameBoardViewModel>();
			if(dmsGameboard != null && dmsGameboard.Game != null && dmsGameboard.gameObject.activeInHierarchy &&
			   dmsGameboard.Game.GameId != evt.Game.GameId && gameObject.activeInHierarchy)
			{
				gameObject.SetActive(false);
				return true;
			}
		}
		else if(evt.Game.IsTournament || evt.Game.IsFastPlay)
		{
			var tourneyGameboard = CommonServiceFactory.GetService<TournamentGameBoardViewModel>();
			if(tourneyGameboard != null && tourneyGameboard.Game != null && tourneyGameboard.gameObject.activeInHierarchy &&
			   tourneyGameboard.Game.GameId != evt.Game.GameId && gameObject.activeInHierarchy)
			{
				gameObject.SetActive(false);
				return true;
			}
		}
		else if(_isTutorial)
		{
			var tutorialGameboard = CommonServiceFactory.GetService<TutorialGameboardViewModel>();
			if(tutorialGameboard != null && tutorialGameboard.Game != null && tutorialGameboard.gameObject.activeInHierarchy &&
			   tutorialGameboard.Game.GameId != evt.Game.GameId && gameObject.activeInHierarchy)
			{
				gameObject.SetActive(false);
				return true;
			}
		}
		else
		{
			var pvpGameboard = CommonServiceFactory.GetService<PVPGameBoardViewModel>();
			if(pvpGameboard != null && pvpGameboard.Game != null && pvpGameboard.gameObject.activeInHierarchy &&
			   pvpGameboard.Game.GameId != evt.Game.GameId && gameObject.activeInHierarchy)
			{
				gameObject.SetActive(false);
				return true;
			}
		}

		return false;
	}
	
	public void PlayerRolled(PlayerRolledEvent evt)
	{
		if(_isDevicePlayer == evt.IsDevicePlayer)
		{
			// Check if this is a different game
			if (!_isDevicePlayer && CheckIsDifferentGame(evt))
			{
				return;
			}

			// An opponent event that arrives while the opponent is marked as rolling is dropped.
			if (!_isDevicePlayer && _isRolling)
			{
				return;
			}
			
			_dieSkin = evt.DieSkin;
			_rolls = evt.Rolls;
			
			// A coroutine cannot be started on an inactive GameObject, so an inactive object
			// always takes the immediate path.
			if(_isFirstRoll ||!gameObject.activeInHierarchy  || _rerollDelaySeconds == 0)
			{
				RaisePropertyChanged();
			}
			else
			{
				StartCoroutine(RaiseAllPropertiesChangedDeferred());
			}
			
			if(_activateOnRolled && !gameObject.activeSelf)
				Transition();
			if(!_isDevicePlayer)
				Invoke("RollComplete", _opponentRollDuration);
            if (!evt.SkipAnimation)
            {
                // Fires "Roll0" to "Roll4" for each die not held. For example, held
                // [true,false,true,false,false] fires Roll1, Roll3 and Roll4. The invariant
                // culture keeps the trigger names' digits fixed.
                for(int i = 0; i < _diceHeld.Length; i++)
                {
                    if(!_diceHeld[i])
                        RaiseTrigger("Roll" + i.ToString(CultureInfo.InvariantCulture));
                }
            }
			_isFirstRoll = false;
			// Kept so that OnEnable can re-run the different-game check for opponent rolls.
			_prevEvent = evt;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		// Re-runs the check when the object is re-enabled, hiding a stale opponent panel from
		// another game.
		if (_prevEvent != null && !_prevEvent.IsDevicePlayer)
		{
			CheckIsDifferentGame(_prevEvent);
		}
		//make sure this is not set, on gameboard, opponent should be played immediately after first until we get player rolled event
		_isFirstRoll = true;
		_isRolling = false;
	}

	public Sprite DieTexture1
	{
		get
		{
			Sprite sprite = null;
			// A held die uses the skin's held texture; otherwise it uses the normal texture for
			// the same roll value.
			if (_diceHeld != null && _dieSkin != null)
			{
				sprite = _diceHeld[0] ? _dieSkin.GetHeldDieTexture(_rolls[0]) : _dieSkin.GetDieTexture(_rolls[0]);
			}
			return sprite;
		}
	}
    
	public Sprite DieTexture2 
	{
		get
		{
			Sprite sprite = null;
			if (_diceHeld != null && _dieSkin != null)
			{
				sprite = _diceHeld[1] ? _dieSkin.GetHeldDieTexture(_rolls[1]) : _dieSkin.GetDieTexture(_rolls[1]);
			}
			return sprite;
		}
	}

	public Sprite DieTexture3 
	{
		get
		{
			Sprite sprite = null;
			if (_diceHeld != null && _dieSkin != null)
			{
				sprite = _diceHeld[2] ? _dieSkin.GetHeldDieTexture(_rolls[2]) : _dieSkin.GetDieTexture(_rolls[2]);
			}
			return sprite;
		}
	}
    
	public Sprite DieTexture4 
	{
		get
		{
			Sprite sprite = null;
			if (_diceHeld != null && _dieSkin != null)
			{
				sprite = _diceHeld[3] ? _dieSkin.GetHeldDieTexture(_rolls[3]) : _dieSkin.GetDieTexture(_rolls[3]);
			}
			return sprite;
		}
	}

	public Sprite DieTexture5 
	{
		get
		{
			Sprite sprite = null;
			if (_diceHeld != null && _dieSkin != null)
			{
				sprite = _diceHeld[4] ? _dieSkin.GetHeldDieTexture(_rolls[4]) : _dieSkin.GetDieTexture(_rolls[4]);
			}
			return sprite;
		}
	}

	public Sprite DieTexture6 
	{
		get
		{
			Sprite sprite = null;
			// Returns a sprite only when both arrays have a sixth entry. With the default
			// five-element arrays it returns null.
			if (_diceHeld != null && _dieSkin != null && _rolls != null && _diceHeld.Length > 5 && _rolls.Length > 5)
			{
				sprite = _diceHeld[5] ? _dieSkin.GetHeldDieTexture(_rolls[5]) : _dieSkin.GetDieTexture(_rolls[5]);
			}
			return sprite;
		}
	}

	protected virtual IEnumerator RaiseAllPropertiesChangedDeferred()
	{
		yield return new WaitForSeconds(_rerollDelaySeconds);
		RaisePropertyChanged();
	}

	protected virtual void RollComplete()
	{
		_isRolling = false;
	}
}
