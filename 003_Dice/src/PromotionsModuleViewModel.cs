/*
 * Exposes the EventManager's marquee list to bindings. Start fetches the EventManager and turns
 * its "Marquees" change into change notifications for both HasMarquees and Marquees. Until Start
 * has run, the two properties report no marquees.
 */
using System.Collections.Generic;
using System.Linq;
using RentaFen;
using UnityEngine;
using TorneVik.Common;

public class PromotionsModuleViewModel : ViewModel
{
	private EventManager _eventManager;
	
	protected override void Start()
	{
		base.Start();
		
		_eventManager = CommonServiceFactory.GetService<EventManager>();
		_eventManager.OnPropertyChanged += (propertyName) => {
			if (propertyName == "Marquees")
			{
				RaisePropertyChanged("HasMarquees", HasMarquees);
				RaisePropertyChanged("Marquees", Marquees);
			}
		};
	}

	public bool HasMarquees 
	{
		get 
		{
			return _eventManager != null && _eventManager.HasMarquees;
		}
	}

	public IEnumerable<MarqueeModel> Marquees
	{
		get
		{
			if (_eventManager != null && _eventManager.Marquees != null)
			{
				return _eventManager.Marquees;
			}
	
			// With no manager or no list yet, an empty sequence is returned instead of null, so
			// binders can always enumerate it.
			return Enumerable.Empty<MarqueeModel>();
		}
	}
}
