/*
 * Keeps the list of suggested opponents and a single match-of-the-day user. Once services and
 * authentication are ready, it loads the list from a local cache, or from the server when the
 * cache is missing, stale or too small. Server results and local changes go through UpdateUsers,
 * which takes the match-of-the-day user out of the list, rewrites the cache and raises change
 * notifications. The match of the day is hidden for a day after a game with it is created, using a
 * server-time stamp kept in PlayerPrefs.
 */
using Dice.Client.LocalDtos;
using Dice.Client.Modules.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

namespace Dice.Client.Modules.Game
{
    [RegisteredSingleton]
    public class SuggestedUsersManager : PropertyNotifyingMonoBehaviour
    {
        /// <summary>
        /// A cache older than 60 minutes, or holding fewer than 3 users, is refreshed from the
        /// server instead of being used.
        /// </summary>
        private const int minRefreshMinutes = 60;
        private const int minRefreshUsers = 3;

        /// <summary>
        /// PlayerPrefs key holding the server-time ticks of the last match-of-the-day game started.
        /// </summary>
        private static readonly string _matchOfTheDayTimePrefsKey = "LastMatchOfTheDayTime";

        private List<SuggestedUser> _suggestedUsers = new List<SuggestedUser>();
        private SuggestedUser _matchOfTheDayUser;
        private DateTime? _nextTimeAvailable;
        /// <summary>
        /// Round-robin index for GetSuggestedUser; it starts at -1, so the first call returns index
        /// 0.
        /// </summary>
        private int currentSuggestedUser = -1;

        private void Awake()
        {
            // Registered in Awake so that other components can fetch this service from their own
            // Start.
            CommonServiceFactory.Register<SuggestedUsersManager>(this);
        }

        IEnumerator Start()
        {
            var authManager = CommonServiceFactory.GetService<AuthenticationManager>();

            // Wait until we have information from the server about which features are enabled.
            yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized || !authManager.IsReadyToPlay);

            // Runs only after both conditions hold, so the server time and network requests used
            // by the load are available.
            LoadSuggestedUsers();
        }

        public bool AreSuggestedUsersAvailable
        {
            get
            {
                // False for a missing or empty list.
                if (_suggestedUsers.NullSafeCount() == 0 || _suggestedUsers == null)
                {
                    return false;
                }
                return true;
            }
        }

        private void LoadSuggestedUsers()
        {
            // The read is asynchronous; everything below runs in the callback once the cache has
            // been read.
            LocalStorage.GetObjectAsync<SuggestedUsersCache>
            (SuggestedUsersFilename, cache =>
            {
                if (cache == null)
                {
                    // Cache does not exist, download.
                    UpdateSuggestedUsers(false);
                }
                else
                {
                    _suggestedUsers = cache.SuggestedUsers;
                    // For example, a cache refreshed 61 minutes ago by approximate server time, or
                    // one with 2 users, takes the refresh path. The cached list stays in place
                    // until the server answers.
                    if (NetworkService.ApproximateServerTime.Subtract(cache.LastRefreshed).TotalMinutes > minRefreshMinutes ||
                        _suggestedUsers.Count < minRefreshUsers)
                    {
                        UpdateSuggestedUsers(true);
                    }
                    else
                    {
                        ParseSuggestedUsers();
                        // The match-of-the-day user found in the list takes priority; the cached
                        // one fills in only when none was found.
                        if (_matchOfTheDayUser == null && cache.MatchOfTheDay != null)
                        {
                            // If it has not been set earlier, set it to the last one we saw.
                            _matchOfTheDayUser = cache.MatchOfTheDay;
                        }
                        UpdateUsers();
                    }
                }
            });
        }

        private void HandleReceivedSuggestedUsers(Response<SuggestedUsersResponse> response, Action onComplete)
        {
            // Only update the users we got if we did not get an error.
            if (response.Error == null)
            {
                // On error nothing changes and onComplete is not called; on success NextRefresh
                // exposes the server's next refresh time.
                _nextTimeAvailable = response.Data.NextRefresh;
                _suggestedUsers = response.Data.SuggestedUsers;
                ParseSuggestedUsers();
                UpdateUsers();
                RaisePropertyChanged("SuggestedUsersUpdated");
                if (onComplete != null)
                {
                    onComplete();
                }
            }
        }

        public void UpdateSuggestedUsers(bool refresh, Action onComplete = null)
        {
            NetworkRequest request = null;
            // True asks the server to refresh the suggestions; false fetches the current ones.
            // Both answers are handled the same way.
            if (refresh)
            {
                request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().RefreshSuggestedUsers(response =>
                {
                    HandleReceivedSuggestedUsers(response, onComplete);
                });
            }
            else
            {
                request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetSuggestedUsers(response =>
                {
                    HandleReceivedSuggestedUsers(response, onComplete);
                });
            }

            NetworkService.QueueNetworkRequest(request);
        }

        public void ChallengedUser(SuggestedUser user)
        {
            // Drops the challenged user, notifies listeners and saves a copy of the remaining
            // list, so the removal persists across restarts.
            _suggestedUsers.Remove(user);
            RaisePropertyChanged("SuggestedUsers");

            LocalStorage.SaveObjectAsync(SuggestedUsersFilename, new SuggestedUsersCache()
            {
                SuggestedUsers = new List<SuggestedUser>(_suggestedUsers),
                MatchOfTheDay = MatchOfTheDayUser,
            }, null);
        }

        public void SuggestNewUser()
        {
            // Only raises the notification, so listeners re-read the list (typically via
            // GetSuggestedUser).
            RaisePropertyChanged("SuggestedUsers");
        }

        private void ParseSuggestedUsers()
        {
            // When several users are of the match-of-the-day type, the last one wins. When none
            // is, the previous match-of-the-day user is kept.
            if (_suggestedUsers != null && _suggestedUsers.Count > 0)
            {
                foreach (SuggestedUser user in _suggestedUsers)
                {
                    if (user.Type == SuggestedUserType.MatchOfTheDay)
                    {
                        _matchOfTheDayUser = user;
                    }
                }
            }
        }

        private void UpdateUsers()
        {
            // Removing it from the list keeps the match-of-the-day user from also showing as an
            // ordinary suggestion.
            if (_matchOfTheDayUser != null && _suggestedUsers.Contains(_matchOfTheDayUser))
            {
                _suggestedUsers.Remove(_matchOfTheDayUser);
            }

            // MatchOfTheDay is saved through the property, so it is stored as null if a
            // match-of-the-day game was started within the last day.
            LocalStorage.SaveObjectAsync(SuggestedUsersFilename, new SuggestedUsersCache()
            {
                SuggestedUsers = new List<SuggestedUser>(_suggestedUsers),
                MatchOfTheDay = MatchOfTheDayUser,
            }, null);

            RaisePropertyChanged("SuggestedUsers");
            RaisePropertyChanged("MatchOfTheDayUser");
        }

        private string SuggestedUsersFilename
        {
            get
            {
                // The cache file sits under the persistent data path.
                return Path.Combine(TorneVik.Client.Services.IOUtility.PersistentDataPath, "SuggestedUsers-v4.dat");
            }
        }

        public IEnumerable<SuggestedUser> SuggestedUsers
        {
            get
            {
                return _suggestedUsers.AsEnumerable();
            }
        }

        public List<SuggestedUser> NonPromotedUsers
        {
            get
            {
                // Builds a new list on each call, leaving out match-of-the-day and promoted-buddy
                // entries.
                return _suggestedUsers.Where(x =>
                    x.Type != SuggestedUserType.MatchOfTheDay &&
                    x.Type != SuggestedUserType.PromotedBuddy).ToList();
            }
        }

        public SuggestedUser GetSuggestedUser()
        {
            // Cycles through the list. With 3 users the calls return indexes 0, 1, 2, 0 and so on.
            // On an empty list the indexer throws, so callers check AreSuggestedUsersAvailable
            // first.
            currentSuggestedUser++;
            if (currentSuggestedUser > _suggestedUsers.NullSafeCount() - 1)
            {
                currentSuggestedUser = 0;
            }
            SuggestedUser user = _suggestedUsers[currentSuggestedUser];
            return user;
        }

        public SuggestedUser MatchOfTheDayUser
        {
            get
            {
                SuggestedUser match = _matchOfTheDayUser;
                if (match != null)
                {
                    // A missing or unparsable stamp leaves the match of the day available.
                    string storedString = PlayerPrefs.GetString(_matchOfTheDayTimePrefsKey, string.Empty);
                    long storedMatchTime = 0;
                    if (storedString != string.Empty && long.TryParse(storedString, out storedMatchTime))
                    {
                        // For example, a stamp from 10 hours ago (0.42 days) hides the user, while
                        // one from 25 hours ago shows it again.
                        if ((NetworkService.ApproximateServerTime - new DateTime(storedMatchTime)).TotalDays < 1)
                        {
                            match = null;
                        }
                    }
                }

                return match;
            }
        }

        public void StartMatchOfTheDayGame(Action<Game> onComplete)
        {
            SuggestedUser user = MatchOfTheDayUser;
            // onComplete is always called: with null when there is no match of the day or creation
            // fails, otherwise with the new game.
            if (user == null)
            {
                onComplete(null);
                return;
            }

            var gamesManager = CommonServiceFactory.GetService<GamesManager>();
            gamesManager.CreateMatchOfTheDayGame(user.Id, StartContext.MatchOfTheDay, (error, newGame) =>
            {
                // The match of the day is consumed only when a game was actually created, so a
                // failed attempt can be retried.
                if (newGame != null)
                {
                    ConsumeMatchOfTheDay();
                }
                onComplete(newGame);
            });
        }

        private void ConsumeMatchOfTheDay()
        {
            // Ticks are written as invariant-culture digits so that the property can parse them
            // back. The notification lets listeners see the user become null.
            PlayerPrefs.SetString(_matchOfTheDayTimePrefsKey, NetworkService.ApproximateServerTime.Ticks.ToString(System.Globalization.CultureInfo.InvariantCulture));
            RaisePropertyChanged("MatchOfTheDayUser");
        }

        public DateTime? NextRefresh
        {
            // Null until a successful server response has been handled.
            get { return _nextTimeAvailable; }
        }
    }
}
