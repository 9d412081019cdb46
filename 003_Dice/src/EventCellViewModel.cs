/*
 * Shows one scheduled event as a list cell. SetData stores the event and loads its icon: the
 * static special-event sprite when there is no icon URL, otherwise an asynchronous load from the
 * URL with Image raised when it arrives. While the cell is enabled, a coroutine raises EndTimer
 * every second so the countdown stays current. The cell opens the event's details, and its button
 * follows the event's deep link instead when one is set.
 */
using System;
using UnityEngine;
using System.Collections;
using Dice.Client;
using TorneVik.Client.Services;
using TorneVik.Common;
using Dice.Client.Modules.Localization;
using RentaFen;

public class EventCellViewModel : RentaFen.ViewModel
{
	private EventModel _diceEvent;
	private Sprite _eventIcon;

	private Coroutine _updateTimerRoutine;
	
	public EventCellViewModel()
	{
	}
	
	public override void SetData(object data)
	{
		_diceEvent = data as EventModel;

		if (_diceEvent == null)
		{
			return;
		}

		if ( _diceEvent.IconUrl == null )
		{
			_eventIcon = CommonServiceFactory.GetService<StaticImages>().SpecialEventIconSprite;
		}
		else
		{
			
			// The callback assigns the icon and raises Image whenever the TextureManager delivers
			// it, which may be after SetData has returned.
			CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_diceEvent.IconUrl, delegate(Sprite texture)
                                                  {
                                                        _eventIcon = texture;
                                                        RaisePropertyChanged("Image", Image);
                                                  });
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		this.StartOrRestartCoroutine(ref _updateTimerRoutine, RefreshTimerCor());
	}

	/// <summary>
	/// EndTimer is raised before the first wait, so the countdown shows as soon as the cell is
	/// enabled. The loop ends once the object is inactive in the hierarchy.
	/// </summary>
	IEnumerator RefreshTimerCor()
	{
		while ( gameObject.activeInHierarchy )
		{
			RaisePropertyChanged("EndTimer", EndTimer);
			yield return new WaitForSeconds(1f);
		}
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
			return _diceEvent == null ? null : _diceEvent.Title;
		}
	}

	public string Subtitle
	{
		get
		{
			return _diceEvent == null ? null : _diceEvent.Subtitle;
		}
	}

	public string ButtonText
	{
		get
		{
			if(_diceEvent == null || _diceEvent.ButtonText == null )
			{
				return LocalizationManager.GetString("View", "View", "View Button Text");
			}
			else
			{
				return _diceEvent.ButtonText;
			}
		}
	}

	public string EndTimer
	{
		get
		{
			if (_diceEvent == null)
			{
				return null;
			}

			// Once the end time has passed, the cell shows PlayNow. Otherwise, for example 2 hours
			// 5 minutes before EndTime, the 2:05:00 span is formatted by FriendlyText into the
			// Ends in text.
			if ( _diceEvent.EndTime <= NetworkService.ApproximateServerTime)
			{
				return LocalizationManager.GetString("PlayNow");
			}

			TimeSpan eventTime = _diceEvent.EndTime - NetworkService.ApproximateServerTime;

			return string.Format(LocalizationManager.GetString("CellEndTimer", "Ends in: {0}", "Timer shown on event cell"), eventTime.FriendlyText());
		}
	}

	public void ClickCell()
	{
		RaiseTrigger("EventDetails");
		CommonServiceFactory.GetService<EventManager>().OpenEventDetails(_diceEvent);
	}

	public void ClickEventCellButton()
	{
		if(string.IsNullOrEmpty(_diceEvent.DeepLinkUrl))
		{
			CommonServiceFactory.GetService<EventManager>().OpenEventDetails(_diceEvent);
		}
		else
		{
			CommonServiceFactory.GetService<DeepLinkManager>().RaiseDeepLink(_diceEvent.DeepLinkUrl);
		}
	}	
}
