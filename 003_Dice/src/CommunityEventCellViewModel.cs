/*
 * Shows one community event as a list cell. SetData stores the event model, subscribes to
 * CommunityEventManager's property-changed event and resolves the icon. Each later
 * "CommunityEvents" notification resolves the icon again and raises Image. Title, Subtitle and
 * EndTimer are computed on each read from the stored model and the approximate server time.
 * ClickCell fires a trigger and has the manager open the event's details.
 */
using System;
using UnityEngine;
using Dice.Client;
using TorneVik.Client.Services;
using TorneVik.Common;
using Dice.Client.Modules.Localization;

public class CommunityEventCellViewModel : RentaFen.ViewModel
{
	private CommunityEventModel _communityEvent;
	private Sprite _eventIcon;

	private CommunityEventManager cManager;
	
	public CommunityEventCellViewModel()
	{
	}
	
	/// <summary>
	/// Data that is not a CommunityEventModel leaves _communityEvent null and returns before
	/// subscribing, so the text properties then return null.
	/// </summary>
	public override void SetData(object data)
	{
		_communityEvent = data as CommunityEventModel;
		
		if (_communityEvent == null)
		{
			return;
		}

		cManager = CommonServiceFactory.GetService<CommunityEventManager>();

		// The handler is removed before it is added, so a reused cell holds one subscription;
		// OnDestroy removes it.
		cManager.OnPropertyChanged -= HandleManagerPropertyChanged;
		cManager.OnPropertyChanged += HandleManagerPropertyChanged;

		UpdateImage();
	}

	private void HandleManagerPropertyChanged( string propertyName )
	{
		if ( propertyName == "CommunityEvents" )
		{
			UpdateImage();
		}
	}

	protected override void OnDestroy()
	{
		if (cManager != null)
		{
			cManager.OnPropertyChanged -= HandleManagerPropertyChanged;
		}
		base.OnDestroy();
	}

	/// <summary>
	/// The icon comes from the EventLobbyIcon entry of the manager's content for this event's key.
	/// When there is no content the previous icon is kept, and a null icon falls back to the static
	/// special-event sprite before Image is raised.
	/// </summary>
	public void UpdateImage()
	{
		if(cManager != null)
		{
			var content = cManager.GetEventContent(_communityEvent.Key);	
			
			if ( content != null )
			{
				content.Content.TryGetValue(CommunityEventContentStrings.EventLobbyIcon, out _eventIcon);
			}		
		}
		
		if( _eventIcon == null )
		{
			_eventIcon = CommonServiceFactory.GetService<StaticImages>().SpecialEventIconSprite;
		}
		
		RaisePropertyChanged("Image", Image);
	}
	
	public Sprite Image
	{
		get
		{
			return _eventIcon == null ? null : _eventIcon;
		}
	}
	
	public string Title
	{		
		get
		{
			return _communityEvent == null ? null : _communityEvent.Name;
		}
	}
	
	public string Subtitle
	{
		get
		{
			return _communityEvent == null ? null : LocalizationManager.GetString("CommunityEventDescription", "~ Event", "Subtitle on community event cell").LeanFormat(_communityEvent.Name);
		}
	}

	public string EndTimer
	{
		get
		{
			if (_communityEvent == null)
			{
				return null;
			}

			if ( _communityEvent.EndDate <= NetworkService.ApproximateServerTime)
			{
				return LocalizationManager.GetString("PlayNow");
			}

			TimeSpan eventTime = _communityEvent.EndDate - NetworkService.ApproximateServerTime;
			
			return string.Format(LocalizationManager.GetString("CellEndTimer", "Ends in: {0}", "Timer shown on event cell"), eventTime.FriendlyText());
		}
	}
	
	public void ClickCell()
	{
		RaiseTrigger("CommunityEventDetails");
		CommonServiceFactory.GetService<CommunityEventManager>().OpenCommunityEventDetails(_communityEvent);
	}
}
