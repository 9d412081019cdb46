/*
 * Wraps one marquee model for binding. SetData casts the data and assigns it through MarqueeData,
 * whose setter raises a full property refresh. The convenience getters pass the model's fields
 * through and fall back to fixed defaults when no model is set. With no model, the start is
 * DateTime.MinValue and the end is DateTime.MaxValue, so the marquee reads as never ending.
 */
using UnityEngine;
using RentaFen;
using TorneVik.Common;
using System.Collections.Generic;
using System;

public class EventMarqueeViewModel : ViewModel
{
	MarqueeModel _marqueeData;
	
	public override void SetData (object data)
	{
		// This is a hard cast: null becomes a null model, but data of any other type throws
		// InvalidCastException.
		MarqueeData = (MarqueeModel)data;
	}
	
	public MarqueeModel MarqueeData
	{
		get{return _marqueeData;}
		set{_marqueeData=value; RaisePropertyChanged();}
	}
	
	
	#region Convenience Marquee Methods
	
	
	public int Id
	{
		get
		{
			return _marqueeData != null ? _marqueeData.Id : 0;
		}
	}
	
	public int Order
	{
		get
		{
			return _marqueeData != null ? _marqueeData.Order : 0;
		}
	}	
	
	public DateTime StartTime
	{
		get
		{
			return _marqueeData != null ? _marqueeData.StartTime : DateTime.MinValue;
		}
	}	
	
	public DateTime EndTime
	{
		get
		{
			return _marqueeData != null ? _marqueeData.EndTime : DateTime.MaxValue;
		}
	}	
	
	public int DurationSeconds
	{
		get
		{
			return _marqueeData != null ? _marqueeData.DurationSeconds : 0;
		}
	}
	
	public string Icon
	{
		get
		{
			return _marqueeData != null ? _marqueeData.IconUrl : string.Empty;
		}
	}
	
	public string BannerBackground
	{
		get
		{
			return _marqueeData != null ? _marqueeData.BannerBackground : string.Empty;
		}
	}	
	
	public string ButtonText
	{
		get
		{
			return _marqueeData != null ? _marqueeData.ButtonText : string.Empty;
		}
	}
	
	public string Title
	{
		get
		{
			return _marqueeData != null ? _marqueeData.Title : string.Empty;
		}
	}	
	
	public string Subtitle
	{
		get
		{
			return _marqueeData != null ? _marqueeData.Subtitle : string.Empty;
		}
	}	
	
	public string DeepLinkUrl
	{
		get
		{
			return _marqueeData != null ? _marqueeData.DeepLinkUrl : string.Empty;
		}
	}	
	

	/// <summary>
	/// An iterator that returns an enumerator rather than an enumerable, so each read can be walked
	/// only once. Nothing runs until it is advanced, and then it yields the rewards in the model's
	/// list as it stands at that moment.
	/// </summary>
	public IEnumerator<RewardModel> Rewards
	{
		get
		{
			if(_marqueeData != null)
			{
				foreach(var reward in _marqueeData.Rewards)
				{
					yield return reward;	
				}
			}
		}
	}	
	#endregion
	

	public void NavigateToDeepLink()
	{
		UnityEngine.Debug.LogWarning("NavigateToDeepLink - Not Yet Implemented");
	}
}
