/*
 * Binds one daily award to a list cell. SetData stores the award, loads the shared icon and
 * progress colour, and starts a coroutine that raises the end timer again once a second. OnEnable
 * restarts that coroutine, because Unity stops coroutines when the object is deactivated, and the
 * loop itself ends once the object is inactive. Title appends a coloured progress count while
 * progress is shown.
 */
using UnityEngine;
using System.Collections;
using RentaFen;
using TorneVik.Common;
using System.Text;
using TorneVik.Client.Services;
using Dice.Client;
using Dice.Client.Modules.Localization;


public class DailyAwardCellViewModel : ViewModel
{
	private AchievementWithProgress _dailyAward;
	private Sprite _awardIcon;
	private Coroutine _updateTimerRoutine;
	private Color progressColor;
		
	/// <summary>
	/// Shared by every instance; Title clears it and reuses it, so the text is copied out with
	/// ToString before returning.
	/// </summary>
	static StringBuilder _builder = new StringBuilder();
	public override void SetData (object data)
	{
		_dailyAward = data as AchievementWithProgress;
		_awardIcon = CommonServiceFactory.GetService<StaticImages>().DailyAwardCellIconSprite;
		progressColor = ColorDatabase.Asset.GetEntry("WBThemeColorXpQuantity").colorValue;
		this.StartOrRestartCoroutine(ref _updateTimerRoutine,UpdateTimer());
	}
	
	protected override void OnEnable ()
	{
		base.OnEnable ();	
		this.StartOrRestartCoroutine(ref _updateTimerRoutine,UpdateTimer());
	}
	
	
	
	public Sprite Image
	{
		get
		{
			return (_awardIcon != null)?_awardIcon:null;
		}
	}
	
	
	public string Title
	{
		get
		{
			if(_dailyAward !=null)
			{	
				if(ShowProgress && _dailyAward.Status != AchievementStatus.ClientMarkedReadyForCompletion)
				{
					// For example, 2 of 5 completed gives the title followed by "(2/5)" in the
					// progress colour.
					string progress = string.Format("({0}/{1})",_dailyAward.MetricProgress,_dailyAward.MetricQuantity);
					progress = CommodityStringHelper.ColorString(progress,progressColor);
					_builder.Length = 0;
					_builder.Append(_dailyAward.Title).Append(progress);	
					return _builder.ToString();
				}
				
				
				return _dailyAward.Title;
			}
			else
				return string.Empty;
		}
	}
	
	public bool ShowProgress
	{
		get
		{
			return (_dailyAward!= null)? _dailyAward.Status != AchievementStatus.ClientMarkedReadyForCompletion && _dailyAward.ShowProgress : false;
		}
	}	 
	
	
	public string Description
	{
		get
		{
			return (_dailyAward!= null)? _dailyAward.Description : null;
		}
	}
	
	
	private IEnumerator UpdateTimer()
	{
		// Waits before the first raise, so the timer text first changes one second after the
		// coroutine starts.
		while(gameObject.activeInHierarchy)
		{
			yield return new WaitForSeconds(1f);
			RaisePropertyChanged("EndTimer", EndTimer);
		}
	}
	
	
	public string EndTimer
	{
		get
		{
			if(_dailyAward == null || _dailyAward.ValidTo == null)
				return null;
			
			// Remaining time is measured against the approximate server clock rather than the
			// device clock.
			var timeRemaining =  _dailyAward.ValidTo.Value - NetworkService.ApproximateServerTime;
			return string.Format(LocalizationManager.GetString("CellEndTimer", "Ends in: {0}", "Timer shown on event cell"), timeRemaining.FriendlyText());
		}
	}	
	
	
	public void ClickDailyAwardCell()
	{
		RaiseTrigger("DailyAwardButton");
		var stack = CommonServiceFactory.GetService<RootViewStack>();
		var viewManager = CommonServiceFactory.GetService<Views>();
		if(stack != null && viewManager.AwardsView != null)
		{
			// The awards view is pushed first, then its menu is switched to the Awards state so
			// that tab is shown.
			stack.Push(viewManager.AwardsView);
			CommonServiceFactory.GetService<AwardsMenuViewModel>().MenuState = (int)AwardsMenuViewModel.AwardMenuState.Awards;
		}		
	}
}
