/*
 * Holds server-driven feature flags, ad limits, push-prompt caps and UI values, and exposes them
 * as read-only properties. It registers itself as a service in Awake. Its Start coroutine then
 * waits for the services and the player to be ready, loads the cached settings from local storage,
 * and requests fresh settings once an hour. Both cached and downloaded responses are stored in
 * _settings and passed to UpdateSettings, which re-reads every value and falls back to the
 * defaults written there. Each successful download is saved back to the cache file.
 */
using Dice.Client.Modules.Networking;
using Opencoding.CommandHandlerSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Dice.Client {
	[RegisteredSingleton]
	public class ConfigManager : MonoBehaviour,
		IIncentivizedAdsConfigurator,
		IPushApprovalConfigurator {

		/// <summary>
		/// Latest settings response, from the cache or the server; while it is null, every helper
		/// returns its default.
		/// </summary>
		private TorneVik.Common.SettingGetResponse _settings;
		/// <summary>
		/// Set to true at the end of UpdateSettings and never reset, so ListConfig only reads
		/// _settings after at least one load.
		/// </summary>
		private bool _hasSettings = false;

		/// <summary>
		/// These initial values apply only until the first UpdateSettings, which then overwrites
		/// them with its own defaults.
		/// </summary>
		private bool _rankedPlayEnabled = true;
        private bool _tournamentSeasonsEnabled = true;

        private bool _useWbInterstitialControls = false;
		private bool _useWbBannerControls = false;
		private bool _useWbIncentivizedControls = false;

		private bool _isFtueEnabled = true;

		public bool HasSettings { get { return _hasSettings; } }

		private int _numBonusRollVideosUsed = 0;
		private int _numTournamentEntryVideosUsed = 0;
		private int _numDmsResurrectionVideosUsed = 0;

		private int _maxBonusRollVideosUse = 0;	
		private int _maxTournamentEntryVideosUse = 0;
		private int _maxDmsResurrectionVideosUse = 0;

		private int _minDaysShowIncentivizedAds = 0;
		
		/// <summary>
		/// These arrays stay null until settings arrive, and afterwards every one except the PVP
		/// list is null whenever its key is absent, so readers must allow null.
		/// </summary>
		private int[] _turnsToShowAdsForTournament;
		private int[] _turnsToShowAdsForDms;
		private int[] _turnsToShowAdsForFastPlay;
		private int[] _turnsToShowAdsForRankedPlay;
		private int[] _turnsToShowAdsForPvp;

		private int _numHoursMutedForInterstitials = 0;
		private int _numHoursMutedForBannerAds = 0;

		private int _maxPushPromptsBeforeCooldown;
		private int _pushPromptsCooldownInterval;
		private int _maxPushPromptsForFirstTurn;
		private int _maxPushPromptsForFirstGameCompleted;
		private int _maxPushPromptsForPurchase;

		private int _iapSelectedIndex;
		private int _passedBuddyToastCoolDown;

		public bool RankedPlayEnabled {
            get {
				return _rankedPlayEnabled;
			}
		}
        public bool TournamentSeasonsEnabled {
            get {
                return _tournamentSeasonsEnabled;
            }
        }

		public bool IsFtueEnabled {
			get {
				return _isFtueEnabled;
			}
		}

		public bool UseWbInterstitialControls {
			get {
				return _useWbInterstitialControls;
			}
		}

		public bool UseWbBannerControls {
			get {
				return _useWbBannerControls;
			}
		}

		public bool UseWbIncentivizedControls {
			get {
				return _useWbIncentivizedControls;
			}
		}

		public int NumBonusRollVideosUsed {
			get {
				return _numBonusRollVideosUsed;
			}
		}

		public int NumDmsResurrectionVideosUsed {
			get {
				return _numDmsResurrectionVideosUsed;
			}
		}

		public int NumTournamentEntryVideosUsed {
			get {
				return _numTournamentEntryVideosUsed;
			}
		}

		public int MaxBonusRollVideosUse {
			get {
				return _maxBonusRollVideosUse;
			}
		}

		public int MaxDmsResurrectionVideosUse {
			get {
				return _maxDmsResurrectionVideosUse;
			}
		}

		public int MinDaysShowIncentivizedAds {
			get {
				return _minDaysShowIncentivizedAds;
			}
		}

		public int MaxTournamentEntryVideosUse {
			get {
				return _maxTournamentEntryVideosUse;
			}
		}

		public int[] TurnsToShowAdsForTournament {
			get {
				return _turnsToShowAdsForTournament;
			}
		}

		public int[] TurnsToShowAdsForDms {
			get {
				return _turnsToShowAdsForDms;
			}
		}

		public int[] TurnsToShowAdsForFastPlay {
			get {
				return _turnsToShowAdsForFastPlay;
			}
		}

		public int[] TurnsToShowAdsForRankedPlay {
			get {
				return _turnsToShowAdsForRankedPlay;
			}
		}

		public int[] TurnsToShowAdsForPvp {
			get {
				return _turnsToShowAdsForPvp;
			}
		}

		public int NumHoursMutedForInterstitials {
			get {
				return _numHoursMutedForInterstitials;
			}
		}

		public int NumHoursMutedForBannerAds {
			get {
				return _numHoursMutedForBannerAds;
			}
		}

		public int MaxPushPromptsBeforeCooldown {
			get {
				return _maxPushPromptsBeforeCooldown;
			}
		}

		public int PushPromptsCooldownInterval {
			get {
				return _pushPromptsCooldownInterval;
			}
		}

		public int MaxPushPromptsForFirstTurn {
			get {
				return _maxPushPromptsForFirstTurn;
			}
		}

		public int MaxPushPromptsForFirstGameCompleted {
			get {
				return _maxPushPromptsForFirstGameCompleted;
			}
		}

		public int MaxPushPromptsForPurchase {
			get {
				return _maxPushPromptsForPurchase;
			}
		}

		public int IapInitialSelectedIndex {
			get {
				return _iapSelectedIndex;
			}
		}

		public int PassedBuddyToastCoolDown
		{
			get
			{
				return _passedBuddyToastCoolDown;
			}
		}

		void Awake() {
			TorneVik.Common.CommonServiceFactory.Register(this);
		}

		IEnumerator Start() {
			var authManager = TorneVik.Common.CommonServiceFactory.GetService<AuthenticationManager>();

			yield return new WaitWhile(() => 
				!AppConfig.IsTorneVikServicesInitialized || !authManager.IsReadyToPlay);

			// This is not yielded on, so the first download is queued at once without waiting for
			// the cached load to finish.
			StartCoroutine(LoadCachedSettings());

            // Make initial call to get settings.
			while(true) {
				DownloadSettings();
				// 3600 seconds gives one download per hour for as long as this component runs.
				yield return new WaitForSeconds(3600f);
			}
		}

		/// <summary>
		/// Turns the callback-based load into a coroutine: isLoading is cleared inside the
		/// callback, so the wait ends whether or not a cached object was found.
		/// </summary>
		IEnumerator LoadCachedSettings() {
			var isLoading = true;
			TorneVik.Client.Services.LocalStorage.GetObjectAsync<TorneVik.Common.SettingGetResponse>(CachedSettingsFilename, cachedSettings => {
				if(cachedSettings != null) {
					_settings = cachedSettings;
					UpdateSettings();
				}

				isLoading = false;
			});

			yield return new WaitWhile(() => isLoading);
		}

        /// <summary>
        /// onComplete runs after every response. A response carrying an Error only skips the update
        /// and keeps the previous values, and a null response also logs a warning.
        /// </summary>
        public void DownloadSettings(Action onComplete = null)
		{  
			var networkRequest = TorneVik.Common.CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetSettings(response => {

				if(response != null && response.Error == null) {
					_settings = response.Data;
					UpdateSettings();
					TorneVik.Client.Services.LocalStorage.SaveObjectAsync(CachedSettingsFilename, _settings);
				} else if (response == null) {
					Debug.LogWarning("GetSettings response is null!");
				}

				if (onComplete != null) { 
					onComplete.Invoke();
				}
			});
			
			// The request is built first and then queued, and the callback above runs when the
			// network service handles it.
			TorneVik.Client.Services.NetworkService.QueueNetworkRequest(networkRequest);
		}

		/// <summary>
		/// Every field is recomputed from _settings, so a key missing from a new response reverts
		/// to the default given here rather than keeping its earlier value.
		/// </summary>
		private void UpdateSettings() {
			_rankedPlayEnabled = IsSettingEnabled("ranked_play_enabled");
            _tournamentSeasonsEnabled = IsSettingEnabled("tournament_seasons_enabled");
            _isFtueEnabled = IsSettingEnabled("ftue_lessons_enabled");

			_useWbInterstitialControls = IsSettingEnabled("use_wb_interstitial_controls", false);
			_useWbBannerControls = IsSettingEnabled("use_wb_banner_controls", false);
			_useWbIncentivizedControls = IsSettingEnabled("use_wb_incentivized_controls", false);
			
			_numBonusRollVideosUsed = GetIntSetting("incentivized_video_daily_free_bonus_roll", 0);
			_numDmsResurrectionVideosUsed = GetIntSetting("incentivized_video_daily_dms_resurrection", 0);
			_numTournamentEntryVideosUsed = GetIntSetting("incentivized_video_daily_tournament_free_entry", 0);
			
			_maxBonusRollVideosUse = GetIntSetting("incentivized_video_free_bonus_roll_max_cap", 3);
			_maxDmsResurrectionVideosUse = GetIntSetting("incentivized_video_dms_resurrection_max_cap", 3);
			_maxTournamentEntryVideosUse = GetIntSetting("incentivized_video_tournament_free_entry_max_cap", 3);
			
			_minDaysShowIncentivizedAds = GetIntSetting("incentivized_video_min_days_required", 7);
			
			_turnsToShowAdsForTournament = GetIntArraySetting("tournament_turns_to_show_ads");
			_turnsToShowAdsForDms = GetIntArraySetting("dms_turns_to_show_ads");
			_turnsToShowAdsForFastPlay = GetIntArraySetting("fast_play_turns_to_show_ads");
			_turnsToShowAdsForRankedPlay = GetIntArraySetting("ranked_play_turns_to_show_ads");
			_turnsToShowAdsForPvp = GetIntArraySetting("pvp_turns_to_show_ads", new int[] {1,2,3,4,5,6,7,8,9,10,11,12,13});
			
			_numHoursMutedForInterstitials = GetIntSetting("first_login_ad_skip_hours", 0);
			_numHoursMutedForBannerAds = GetIntSetting("banner_ads_hours_muted", 0);

			_maxPushPromptsBeforeCooldown = GetIntSetting("PushNotificationsReminderVolatileSettingMaxPromptsBeforeCooldown", 2);
			_pushPromptsCooldownInterval = GetIntSetting("PushNotificationsReminderVolatileSettingCooldownInterval", 129600);
			_maxPushPromptsForFirstTurn = GetIntSetting("PushNotificationsReminderVolatileSettingMaxPromptsForFirstTurn", 1);
			_maxPushPromptsForFirstGameCompleted = GetIntSetting("PushNotificationsReminderVolatileSettingMaxPromptsForFirstGameWon", 1);
			_maxPushPromptsForPurchase = GetIntSetting("PushNotificationsReminderVolatileSettingMaxPromptsForPurchase", 1);

			_iapSelectedIndex = GetIntSetting("ab_iap_selected_index", 2);
			_passedBuddyToastCoolDown = GetIntSetting("toast_passed_buddy_cooldown", 20);
			_hasSettings = true;
		}

		/// <summary>
		/// Only the exact strings "True" or "true" give true. Any other present value, for example
		/// "1" or "TRUE", gives false even when the default is true, and only an absent key returns
		/// defaultResult.
		/// </summary>
		private bool IsSettingEnabled(string settingsName, bool defaultResult = true) {
			bool result = defaultResult;
			string settingString;
			if(_settings != null && _settings.Settings != null && _settings.Settings.TryGetValue(settingsName, out settingString)) {
				result = settingString == "True" || settingString == "true";
			}
			
			return result;
		}
		
		/// <summary>
		/// Int32.TryParse writes 0 to result when it fails, so a value such as "abc" logs an error
		/// and returns 0, not defaultValue.
		/// </summary>
		private int GetIntSetting(string settingsName, int defaultValue) {
			int result = defaultValue;
			string settingString;
			if(_settings != null && _settings.Settings != null
			   && _settings.Settings.TryGetValue(settingsName, out settingString))	{
				if(!Int32.TryParse(settingString, out result)) {
					Debug.LogError("Failed to parse integer settings value for [" + settingsName + "] from value [" + settingString + "]");
				}
			}
			return result;
		}

		/// <summary>
		/// Parses a comma-separated list and trims each item, so "1, 3,5" gives {1,3,5}. If any
		/// item fails, as with "1,2," where the last item is empty, the whole value is discarded: a
		/// warning is logged and defaultValue, possibly null, is returned.
		/// </summary>
		private int[] GetIntArraySetting(string settingsName, int[] defaultValue = null) {
			int[] result = defaultValue;
			string settingString;
			if(_settings != null  && _settings.Settings != null
			   && _settings.Settings.TryGetValue(settingsName, out settingString))	{
				try {
					result = settingString.Split(',').Select(n => int.Parse(n.Trim())).ToArray();
				} catch (Exception) {
					Debug.LogWarning("Failed to parse integer array settings value for [" + settingsName + "] from value [" + settingString + "]");
				}
			}
			return result;
		}

		/// <summary>
		/// Both the cache load and the save after a download use this path, so changing the name
		/// leaves earlier cached files unread.
		/// </summary>
		private string CachedSettingsFilename {
			get {
				return Path.Combine(TorneVik.Client.Services.IOUtility.PersistentDataPath, "Settings-v2.dat");
			}
		}

		/// <summary>
		/// Console command that logs each key/value pair of the current settings, or a notice if
		/// nothing has been loaded yet.
		/// </summary>
		[CommandHandler(Name="listconfig", Description="Show all config settings that have been retrieved from server or cached")]
		public void ListConfig() {
			if(!HasSettings) {
				Debug.Log ("No settings are available yet!");
				return;
			}

			foreach(var setting in _settings.Settings) {
				Debug.Log(string.Format ("{0} = {1}", setting.Key, setting.Value));
			}
		}
	}
}
