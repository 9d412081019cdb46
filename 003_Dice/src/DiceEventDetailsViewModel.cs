/*
 * Backs the current event's details screen. OnEnable reads the current event from the event
 * manager and raises a full refresh, and Update raises the end timer again every frame. OnLoaded
 * registers this instance as a service and as the view manager's event details view. Back and
 * close both pop the root view stack. GoToEvent hands the event's deep link to the deep link
 * manager.
 */
using UnityEngine;
using RentaFen;
using TorneVik.Common;
using Dice.Client;
using TorneVik.Client.Services;
using Dice.Client.Modules.Localization;

public class DiceEventDetailsViewModel : ViewModel
{
	private EventModel _eventData;
	
	protected override void OnEnable ()
	{
		base.OnEnable();
		// Read on every enable, so reopening the screen picks up whichever event is current at
		// that moment.
		_eventData = CommonServiceFactory.GetService<EventManager>().CurrentEvent;
		RaisePropertyChanged();
	}
	
	void Update()
	{
		RaisePropertyChanged("EventEndTimer", EventEndTimer);
	}
	
	public void OnLoaded()
	{
		CommonServiceFactory.Register<DiceEventDetailsViewModel>(this);
		CommonServiceFactory.GetService<Views>().EventDetailsView = this;
	}
	
	public void OnPressBack()
	{
		CommonServiceFactory.GetService<RootViewStack>().Pop();
	}
	
	public string EventName
	{
		get
		{
			return _eventData != null? _eventData.Title : null;
		}
	}
	
	public string ShortDescription
	{
		get
		{
			return _eventData != null ? _eventData.Subtitle : null;
		}
	}

	public string LongDescription
	{
		get
		{
			return _eventData != null ? _eventData.DetailsPageDescription : null;
		}
	}
	
	public string PlayButtonText
	{
		get
		{
			// A missing event or missing button text falls back to a localized "View" label.
			if(_eventData == null || _eventData.DetailsPageButtonText == null)
				return LocalizationManager.GetString("View","View","View button text");
			return _eventData.DetailsPageButtonText;
		}
	}
	
	
	public string EventEndTimer
	{
		get
		{
			if(_eventData == null)
				return null;
			
			var timeRemaining = _eventData.EndTime - NetworkService.ApproximateServerTime;
	
			return string.Format(LocalizationManager.GetString("EventInfoEndTimer", "Ends in: {0}", "Timer shown on event details screen"), timeRemaining.FriendlyText());
		}
	}
	
	
	public void ClickClose()
	{
		CommonServiceFactory.GetService<RootViewStack>().Pop();
	}
	
	public void GoToEvent()
	{
		CommonServiceFactory.GetService<DeepLinkManager>().RaiseDeepLink(_eventData.DetailsPageButtonDeepLinkUrl);
	}
	
}
