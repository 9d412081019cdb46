/*
 * Cycles a localized subtitle on a main-menu cell and offers a buddy sign-up action. Awake
 * localizes each serialized entry once into _subtitleCache. OnEnable starts a coroutine that
 * raises SubtitleText and then advances the index every _tickerRefreshSpeedSeconds, and OnDisable
 * stops it. PlayBuddySignUp connects the account through FacebookManager and, once connected,
 * pushes the rematch buddy view in Facebook-only mode.
 */
using System;
using System.Collections;
using Dice.Client;
using Dice.Client.Modules.Localization;
using RentaFen;
using UnityEngine;
using TorneVik.Common;

public class PlayYourBuddyMainMenuCellViewModel : ViewModel
{
    protected void Awake()
    {
        this._subtitleCache = new string[this._tickerSubtitles.Length];
        for (int i = 0; i < this._tickerSubtitles.Length; i++)
        {
            PlayYourBuddyMainMenuCellViewModel.LocalizationEntry localizationEntry = this._tickerSubtitles[i];
            this._subtitleCache[i] = LocalizationManager.GetString(localizationEntry.key, localizationEntry.defaultEnglish, localizationEntry.context);
        }
    }

	protected override void OnEnable()
	{
		base.OnEnable();
		// Any earlier routine is stopped first so that only one ticker runs.
		if (this._tickerRoutine != null)
		{
			base.StopCoroutine(this._tickerRoutine);
			this._tickerRoutine = null;
		}
		this._tickerRoutine = base.StartCoroutine(this.TickerRoutine());
	}

	public void OnDisable()
	{
		if (this._tickerRoutine != null)
		{
			base.StopCoroutine(this._tickerRoutine);
			this._tickerRoutine = null;
		}
	}

	public string SubtitleText
	{
		get
		{
			return this._subtitleCache[this._tickerIndex];
		}
	}

	private IEnumerator TickerRoutine()
	{
		// The ticker restarts at the first entry on every enable.
		this._tickerIndex = 0;
		for (;;)
		{
			this.RaisePropertyChanged("SubtitleText", this.SubtitleText);
			// The modulo wraps the index, so three entries show 0, 1, 2, 0 and so on.
			// _tickerSubtitles must hold at least one entry because the cache length is the
			// divisor.
			this._tickerIndex = (this._tickerIndex + 1) % this._subtitleCache.Length;
			yield return new WaitForSeconds(this._tickerRefreshSpeedSeconds);
		}
	}

	public void PlayBuddySignUp()
	{
		FacebookManager _facebookManager = CommonServiceFactory.GetService<FacebookManager>();
		_facebookManager.ConnectCurrentAccount(true, null, null, delegate
		{
			// Only a connected account goes on to the rematch buddy view.
			if (_facebookManager.IsConnected)
			{
				CommonServiceFactory.GetService<Views>().RematchBuddyView.SetFacebookOnly(true);
				CommonServiceFactory.GetService<RootViewStack>().Push(CommonServiceFactory.GetService<Views>().RematchBuddyView, false, true);
			}
		});
	}

	[SerializeField]
	private float _tickerRefreshSpeedSeconds;

	[SerializeField]
	private PlayYourBuddyMainMenuCellViewModel.LocalizationEntry[] _tickerSubtitles;

	private string[] _subtitleCache;

	private Coroutine _tickerRoutine;

	private int _tickerIndex;

	[Serializable]
	public class LocalizationEntry
	{
		public string key;

		public string defaultEnglish;

		public string context;
	}
}
