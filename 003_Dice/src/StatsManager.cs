/*
 * Fetches one user's stats and XP, and head-to-head PvP stats for two users, from the server. The
 * latest stats and PvP results are kept in files under the persistent data path, and the time of
 * the last successful fetch is kept in player prefs. Each fetch reads its cache first and goes to
 * the network only when the cache is empty, the last fetch is too old or the caller forces it.
 * Start restores the saved fetch times. XP is requested from the network on every call that passes
 * an XP callback.
 */
using System;
using System.Globalization;
using System.IO;
using Dice.Client;
using Dice.Client.LocalDtos;
using UnityEngine;
using UnityEngine.UI;
using TorneVik.Client.Services;
using TorneVik.Common;
using Dice.Client.Modules.Networking;
using TorneVik.Dice.Common;

[RegisteredSingleton]
public class StatsManager : MonoBehaviour
{
	/// <summary>
	/// With 0, stats fetched 59 seconds ago give (int)0.98 = 0, which is not above 0, so the cache
	/// is reused; at 60 seconds they are fetched again. The PvP check uses &gt;= on the Minutes
	/// component, so with 0 it fetches again whenever that component is not negative.
	/// </summary>
	private const int FetchIntervalMinutes = 0;
	private const string StatsLastFetchedPersistenceKey = "StatsLastFetchedTicks-v2";
	private const string PvPStatsLastFetchedPersistenceKey = "PvPStatsLastFetchedTicks-v2";

	private StatsResponse _stats;

	/// <summary>
	/// MinValue means never fetched. The elapsed time is then very large, so the first fetch goes
	/// to the network.
	/// </summary>
	private DateTime _lastFetched = DateTime.MinValue;
	private DateTime _pvpLastFetched = DateTime.MinValue;

	private void Start()
	{
		CommonServiceFactory.Register(this);

		long ticks = GetPlayerPrefsLong(StatsLastFetchedPersistenceKey);
		// A missing or unparsable pref reads as 0, which leaves the field at MinValue.
		if (ticks != 0)
		{
			_lastFetched = new DateTime(ticks);
		}

		ticks = GetPlayerPrefsLong(PvPStatsLastFetchedPersistenceKey);
		if (ticks != 0)
		{
			_pvpLastFetched = new DateTime(ticks);
		}
	}

	public bool HasOpenedLeaderboardsMenu { get; set; }

	#region Stats Caching

	private void GetCachedStats(long userId, Action<StatsResponse> callback)
	{
		LocalStorage.GetObjectAsync<StatsResponse>(StatsCacheFilename(userId), callback);
	}

	private void CacheStats(long userId, StatsResponse stats)
	{
		LocalStorage.SaveObjectAsync(StatsCacheFilename(userId), stats, null);
	}

	private void GetCachedXP(long userId, Action<XP> callback)
	{
		LocalStorage.GetObjectAsync<XP>(XPCacheFilename(userId), callback);
	}

	private void CacheXP(long userId, XP xp)
	{
		LocalStorage.SaveObjectAsync(XPCacheFilename(userId), xp, null);
	}

	private string StatsCacheFilename(long userId)
	{
		// For example, user 42 maps to UserStats42-v4.dat.
		return Path.Combine(IOUtility.PersistentDataPath, "UserStats" + userId + "-v4.dat");
	}

	private string XPCacheFilename(long userId)
	{
		return Path.Combine(IOUtility.PersistentDataPath, "UserXP" + userId + "-v4.dat");
	}

	#endregion

	#region Networking

	public void FetchStatsAndXp(int userId, bool force, Action<StatsResponse> callbackStats, Action<XP> callbackXP = null)
	{
		GetCachedStats(userId, cachedStats =>
		{
			// TotalMinutes is truncated to whole minutes, so the whole elapsed time counts and the
			// cache is reused only within the interval.
			if (cachedStats == null || (int)(NetworkService.ApproximateServerTime - _lastFetched).TotalMinutes > FetchIntervalMinutes || force)
			{
				var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetStatsForUser(userId, response =>
				{
					// On an error or missing data, neither the cache nor callbackStats is touched,
					// so the caller gets no reply.
					if (response.Error == null && response.Data != null && response.Data.StatsResponsesPerUser != null)
					{
						cachedStats = response.Data.StatsResponsesPerUser[userId];

						// The fetch time moves forward only for a non-null entry, but the cache
						// file is written in either case.
						if (cachedStats != null)
						{
							_lastFetched = NetworkService.ApproximateServerTime;
							SetPlayerPrefsLong(StatsLastFetchedPersistenceKey, _lastFetched.Ticks);
						}

						CacheStats(userId, cachedStats);
                        _stats = response.Data.StatsResponsesPerUser[userId];

                        callbackStats(_stats);
					}
				});

				NetworkService.QueueNetworkRequest(request);
			}
			else
			{
				callbackStats(cachedStats);
			}
		});

		if (callbackXP != null)
		{
			var xpRequest = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetXPForUser(userId, false, response =>
			{
				// A value of -1 from GetXpByUserId means no XP for this user, and then callbackXP
				// is not called. This request runs alongside the stats lookup and does not wait
				// for it.
				if (response.Error == null && response.Data != null && response.Data.GetXpByUserId(userId) != -1)
				{
					var xp = new XP(response.Data.GetXpByUserId(userId));

					callbackXP(xp);
				}
			});

			NetworkService.QueueNetworkRequest(xpRequest);
		}
	}

	public void FetchPvPStats(long[] userIds, bool force, Action<DicePvPStatisticsDocument> callback)
	{
		// Fewer than two ids return without calling the callback. Only the first two ids are used.
		if (userIds.Length < 2)
		{
			return;
		}

		// Read synchronously, unlike the stats cache, so the staleness check can run right away.
		DicePvPStatisticsDocument stats = GetCachedPvPStats(userIds);
		if (stats == null || (NetworkService.ApproximateServerTime - _pvpLastFetched).Minutes >= FetchIntervalMinutes || force)
		{
			var networkRequestFactory = CommonServiceFactory.GetService<DiceNetworkRequestFactory>();
			var request = networkRequestFactory.GetPvPStatsForUsers(userIds[0], userIds[1], response =>
			{
				if (response.Error == null && response.Data != null)
				{
					stats = response.Data;

					if (stats != null)
					{
						_pvpLastFetched = NetworkService.ApproximateServerTime;
						SetPlayerPrefsLong(PvPStatsLastFetchedPersistenceKey, _pvpLastFetched.Ticks);
					}

					CachePvPStats(userIds, stats);
				}

				// Called even after an error, with whatever the cache held, which may be null.
				callback(stats);
			});

			NetworkService.QueueNetworkRequest(request);
		}
		else
		{
			callback(stats);
		}
	}

	#endregion

	#region PvP Statistics Caching

	private DicePvPStatisticsDocument GetCachedPvPStats(long[] userIds)
	{
		return LocalStorage.GetObject<DicePvPStatisticsDocument>(PvPCacheFilename(userIds));
	}

	private void CachePvPStats(long[] userIds, DicePvPStatisticsDocument stats)
	{
		LocalStorage.SaveObjectAsync(PvPCacheFilename(userIds), stats, null);
	}

	private string PvPCacheFilename(long[] userIds)
	{
		// Ids 7 and 9 give 7v9PvPStats-v2.dat. Order matters, so (9, 7) uses a different file.
		return Path.Combine(IOUtility.PersistentDataPath, userIds[0] + "v" + userIds[1] + "PvPStats-v2.dat");
	}

	#endregion

	#region Player Prefs Helpers

	private long GetPlayerPrefsLong(string key, long defaultValue = 0)
	{
		long returnVal = defaultValue;

		string val = PlayerPrefs.GetString(key, null);
		if (val != null)
		{
			// If parsing fails, TryParse sets the out value to 0, which replaces the default.
			long.TryParse(val, out returnVal);
		}

		return (returnVal);
	}

	private void SetPlayerPrefsLong(string key, long val)
	{
		PlayerPrefs.SetString(key, val.ToString(CultureInfo.InvariantCulture));
	}

	#endregion
}
