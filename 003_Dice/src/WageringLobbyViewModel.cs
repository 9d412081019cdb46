/*
 * Drives the wagering lobby screen. OnWageringLobbyOpen pushes the view on the root stack and
 * loads the tier list from PVPWageringManager. Start subscribes to GamesManager so the recent
 * completed games refresh whenever the manager reports a change while the view is visible.
 * Enabling the view schedules a short-delayed FTUE check, and disabling it clears the loading flag
 * on the lobby instance registered in Views.
 */
using Dice.Client.Modules.Game;
using RentaFen;
using Opencoding.CommandHandlerSystem;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class WageringLobbyViewModel : ViewModel
{
	List<PvPWageringTierDto> _tiers;
  GamesManager _gamesManager;
	PVPWageringManager _pvpWageringManager;
	private bool _isLoading;

  public WageringLobbyViewModel() : base()
	{
	}

  /// <summary>
  /// Limiter on how many completed games to show
  /// </summary>
  private static readonly int _completedGamesCount = 5;

  #region Public Data Model
  public IEnumerable<PvPWageringTierDto> Tiers
	{
		get
		{
			// Iterates _tiers lazily, so it is only usable after OnWageringLobbyOpen has filled
			// it.
			foreach (var tier in _tiers)
			{
				yield return tier;
			}
		}

	}

	#endregion

	protected override void Start()
	{
		base.Start();

    _gamesManager = CommonServiceFactory.GetService<GamesManager>();
    // Any GamesManager property change refreshes CompletedGames, but only while visible; the
    // direct raise below covers the initial state.
    _gamesManager.OnPropertyChanged += propertyName =>
    {
			if (IsVisible)
			{
        RaisePropertyChanged("CompletedGames", CompletedGames);
      }
    };

    RaisePropertyChanged("CompletedGames", CompletedGames);
  }
  
  protected override void OnEnable()
  {
		base.OnEnable();

    StartCoroutine(ShowFtue());
  }

  private IEnumerator ShowFtue()
  {
    // Waits 0.1 seconds before asking FtueManager to check this screen's trigger.
    yield return new WaitForSeconds(.1f);
    CommonServiceFactory.GetService<FtueManager>().CheckFtue(ScreenTrigger.WageringLobby);
  }

  protected void OnLoaded()
  {
    CommandHandlers.RegisterCommandHandlers(this);
    // Registers itself on Views, which OnDisable later reads back to clear IsLoading.
    CommonServiceFactory.GetService<Views>().WageringLobbyViewModel = this;
  }

  public void OnWageringLobbyOpen()
  {
    CommonServiceFactory.GetService<RootViewStack>().Push(this, true, true);
		_pvpWageringManager = CommonServiceFactory.GetService<PVPWageringManager>();
		_tiers = _pvpWageringManager.Tiers;
		RaisePropertyChanged("Tiers", Tiers);
	}

  public void Close()
  {
    CommonServiceFactory.GetService<RootViewStack>().Pop();
  }

  private void OnDisable()
  {
    CommonServiceFactory.GetService<Views>().WageringLobbyViewModel.IsLoading = false;
  }

  public IEnumerable<GameInfoDto> CompletedGames
  {
    get
    {
      if (_gamesManager == null) { return Enumerable.Empty<GameInfoDto>(); }
      // Caps the list at five. For example, eight completed games yield the first five in the
      // manager's order.
      return _gamesManager.CompletedWageringGames.Take(_completedGamesCount);
    }
  }

	public int BonusRolls
	{
		get
		{
			var bonusRolls = 0;
			// Reports zero bonus rolls while no inventory is loaded.
			if (CommonServiceFactory.GetService<InventoryService>().Inventory != null)
			{
				bonusRolls = CommonServiceFactory.GetService<InventoryService>().Inventory.GetQuantity("BonusRoll");
			}
			return bonusRolls;
		}
	}

	public void ShowStore()
	{
		// Ignores the tap while the current view is transitioning.
		if (!CommonServiceFactory.GetService<RootViewStack>().Current.IsTransitioning)
		{
			RaiseTrigger("HeaderButton");
			var storeView = CommonServiceFactory.GetService<Views>().MainStorefrontView;
			if (storeView != null)
			{
				storeView.Show("BonusRollStore");
			}
		}
	}

	public bool IsLoading
	{
		get
		{
			return _isLoading;
		}
		set
		{
			// Raises a change only when the value actually differs.
			if (value != _isLoading)
			{
				_isLoading = value;
				RaisePropertyChanged("IsLoading", IsLoading);
			}
		}
	}
}
