/*
 * Exposes the titles of current events and the unclaimed reward count to a menu cell, following
 * EventManager through its property-changed notifications. Start subscribes and pulls whatever
 * data is already ready; each enable also waits for services and authentication and asks the
 * manager to refresh events. OnDestroy removes the subscription.
 */
using System.Collections;
using System.Collections.Generic;
using Dice.Client;
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

public class EventsRewardsMenuCellViewModel : ViewModel
{
	private EventManager _eventManager;
	private List<string> _activeEventNames;

	protected override void Start()
	{
		base.Start();
		_eventManager = CommonServiceFactory.GetService<EventManager>();
		_eventManager.OnPropertyChanged += HandleEventManagerPropertyChanged;
		
		if (_eventManager.EventsReady) {
			HandleEventsChanged();
		}
		
		if (_eventManager.RewardsReady)
		{
			RefreshRewards();
		}
	}
	
	private void HandleEventManagerPropertyChanged(string property)
	{
		if(_eventManager == null) 
		{
			_eventManager = CommonServiceFactory.GetService<EventManager>();
		}

		if (property == "Events")
		{
			HandleEventsChanged();
		}
		else if (property == "Rewards")
		{
			RefreshRewards();
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (_eventManager != null)
		{
			_eventManager.OnPropertyChanged -= HandleEventManagerPropertyChanged;
		}
	}

	private void HandleEventsChanged()
	{
		// The list is reused after the first call, so ActiveEventNames keeps the same instance;
		// e.g. two events yield their two titles in the manager's enumeration order.
		if (_activeEventNames == null) 
		{
			_activeEventNames = new List<string> ();
		}
		else 
		{
			_activeEventNames.Clear ();
		}

		if (_eventManager.Events != null) {
			foreach (var diceEvent in _eventManager.Events) {
				_activeEventNames.Add (diceEvent.Title);
			}
		}

		// Only "ActiveEventNames" is announced; the list itself was already changed in place.
		RefreshEvents ();
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		StartCoroutine(WaitForEvents());

		// On first activation OnEnable runs before Start, so the manager is still unset here, the
		// count reads 0 and the names are null.
		RefreshEvents ();
		RefreshRewards();
	}
	
	protected IEnumerator WaitForEvents()
	{
		var authManager = CommonServiceFactory.GetService<AuthenticationManager>();
		yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized || !authManager.IsReadyToPlay);
		
		_eventManager = CommonServiceFactory.GetService<EventManager>();
		_eventManager.UpdateEvents();
	}
	
	protected void RefreshEvents()
	{
		RaisePropertyChanged ("ActiveEventNames", ActiveEventNames);
	}
	
	protected void RefreshRewards()
	{
		RaisePropertyChanged("UnclaimedRewardsCount", UnclaimedRewardsCount);
		RaisePropertyChanged("HasRewards", HasRewards);
	}

	public List<string> ActiveEventNames
	{
		get {
			return _activeEventNames;
		}
		set {
			_activeEventNames = value;
			RaisePropertyChanged ("ActiveEventNames", ActiveEventNames);
		}
	}


	public int UnclaimedRewardsCount
	{
		get
		{
			// Reads 0 until the manager is known.
			return _eventManager == null ? 0 : _eventManager.UnclaimedTournamentLobbyRewardCount;
		}
	}
	
	/// <summary>
	/// True only when the manager holds at least one unclaimed reward outside the end-of-game ones.
	/// </summary>
	public virtual bool HasRewards
	{
		get
		{
			if (_eventManager != null && _eventManager.UnclaimedTournamentLobbyRewardCount > 0)
				return true;
			
			return false;
		}
	}
}
