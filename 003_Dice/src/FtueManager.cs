/*
 * Tracks first-time-user lessons: it loads the lesson list and the completed lesson ids from local
 * files, then fetches lessons from the server once that load ends and again every hour. Lessons
 * are grouped by screen trigger and sorted by priority. When a screen asks, the first incomplete
 * lesson that fits the player's level and days since install is shown on the view stack. A lesson
 * id is saved to disk whenever it is newly completed. Start loads nothing until services are
 * initialized and authentication is ready, so no lessons exist before then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Dice.Client;
using Dice.Client.Modules.Networking;
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

[RegisteredSingleton]
public class FtueManager : PropertyNotifyingMonoBehaviour
{
    /// <summary>
    /// 60 * 60 = 3600 seconds, so the refresh loop in Start runs once an hour.
    /// </summary>
    private const float refreshLessonsPeriodSeconds = 60 * 60;
    /// <summary>
    /// Whole days since the stored first-run time, set in Awake; it stays 0 on the first run and is
    /// compared with each lesson's MaxDaysSinceInstall.
    /// </summary>
    private int _daysSinceInstall;
    /// <summary>
    /// Makes GetFtueLesson complete a matching lesson instead of returning it, which covers lessons
    /// loaded after SetAllComplete ran.
    /// </summary>
    private bool _forceAllComplete;
    private HashSet<string> _completedLessons = new HashSet<string>();
    private Dictionary<ScreenTrigger, List<FtueLessonModel>> _lessonsByScreen =
        new Dictionary<ScreenTrigger, List<FtueLessonModel>>();

    void Awake()
    {
        CommonServiceFactory.Register<FtueManager>(this);
        var firstRun = PlayerPrefs.GetString("FirstFtueRunDate", string.Empty);
        if (!string.IsNullOrEmpty(firstRun))
        {
            // The value was written with the round-trip "o" format, so RoundtripKind parses it
            // back with the same kind. The Days value is truncated: 2.9 elapsed days gives 2.
            var FirstDate = DateTime.Parse(firstRun, null, System.Globalization.DateTimeStyles.RoundtripKind);
            _daysSinceInstall = NetworkService.ApproximateServerTime.Subtract(FirstDate).Days;
        }
        else
        {
            PlayerPrefs.SetString("FirstFtueRunDate", NetworkService.ApproximateServerTime.ToString("o"));
        }
    }

    private IEnumerator Start()
    {
        var authManager = CommonServiceFactory.GetService<AuthenticationManager>();
        // Waits each frame until both conditions hold.
        yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized || !authManager.IsReadyToPlay);

        LoadCachedLessons();

        while (true)
        {
            // The first server fetch comes from LoadCachedLessons, so the loop waits before each
            // later fetch.
            yield return new WaitForSeconds(refreshLessonsPeriodSeconds);

            UpdateLessons();
        }
    }

    private string CachedLessonsFilename
    {
        get
        {
            return Path.Combine(IOUtility.PersistentDataPath, "FtueLessons-v3.dat");
        }
    }

    private string CachedCompletedLessonssFilename
    {
        get
        {
            return Path.Combine(IOUtility.PersistentDataPath, "CompletedFtueLessons-v4.dat");
        }
    }

    public void SetAllComplete()
    {
        // Only lessons loaded so far are marked here; lessons that arrive later are completed by
        // GetFtueLesson through _forceAllComplete.
        foreach (var screenTrigger in _lessonsByScreen)
        {
            foreach (var lesson in screenTrigger.Value)
            {
                CompleteLesson(lesson);
            }
        }
        _forceAllComplete = true;
    }

    public bool Enabled
    {
        get
        {
            return CommonServiceFactory.GetService<ConfigManager>().IsFtueEnabled;
        }
    }

    public void CheckFtue(ScreenTrigger trigger)
    {
        if (Enabled)
        {
            StartCoroutine(RunCheckFtue(trigger));
        }
    }

    IEnumerator RunCheckFtue(ScreenTrigger trigger)
    {
        var lesson = GetFtueLesson(trigger);
        if (lesson != null)
        {
            var ftueView = CommonServiceFactory.GetService<Views>().FtueView;
            if (ftueView != null)
            {   
                // Waits until any lesson already on screen closes, so the visible lesson isn't
                // replaced.
                yield return new WaitWhile(() => ftueView.gameObject.activeInHierarchy);
                ftueView.Lesson = lesson;

                CommonServiceFactory.GetService<RootViewStack>().Push(ftueView, true, true);
            }
        }
    }

    public void CompleteLesson(FtueLessonModel lesson)
    {
        // The check keeps the disk from being rewritten when the id is already stored.
        if (!_completedLessons.Contains(lesson.Id))
        {
            _completedLessons.Add(lesson.Id);
            LocalStorage.SaveObjectAsync(CachedCompletedLessonssFilename, _completedLessons);
        }
    }

    public bool IsLessonComplete(FtueLessonModel lesson)
    {
        // Lessons seen on a migrated account count as complete, but they are not added to the
        // saved set.
        return _completedLessons.Contains(lesson.Id) ||
            NativeMigrator.HasMigratedAccountSeenFtueLessonId(lesson.Id);
    }

    /// <summary>
    /// Returns a game's un-triggered FTUE dialog for the requested level and screen, if any
    /// </summary>
    public FtueLessonModel GetFtueLesson(ScreenTrigger screenTrigger)
    {
        FtueLessonModel result = null;
        List<FtueLessonModel> screenLessons = null;

        var awardsManager = CommonServiceFactory.GetService<AwardsManager>();
        int currentLevel = awardsManager.Level;

        // Each list is sorted by ascending Priority, so the first eligible lesson wins. For
        // example, if eligible lessons have priority 1 and 2, the one with priority 1 is returned
        // until it is completed. When forcing, each call completes at most one lesson and returns
        // null.
        if (_lessonsByScreen.TryGetValue(screenTrigger, out screenLessons))
        {
            for (int i = 0; i < screenLessons.Count; i++)
            {
                FtueLessonModel lesson = screenLessons[i];
                if (!IsLessonComplete(lesson) &&
                    lesson.MinPlayerLevel <= currentLevel &&
                    lesson.MaxDaysSinceInstall >= _daysSinceInstall)
                {
                    if (_forceAllComplete)
                    {
                        CompleteLesson(lesson);
                    }
                    else
                    {
                        result = screenLessons[i];    
                    }
                    break;
                }
            }
        }

        return result;
    }

    void HandleLessonsResponse(FtueLessonsResponse data)
    {
        // Replaces every group, so lessons missing from a new response disappear, while completed
        // ids are kept.
        _lessonsByScreen.Clear();

        // Group lessons by screen
        foreach (var lesson in data.Lessons.NullSafeEnumerable())
        {
            List<FtueLessonModel> screenLessons = null;
            if (!_lessonsByScreen.TryGetValue(lesson.ScreenTrigger, out screenLessons))
            {
                screenLessons = new List<FtueLessonModel>();
                _lessonsByScreen[lesson.ScreenTrigger] = screenLessons;
            }
            screenLessons.Add(lesson);
        }

        // Sort each set
        foreach (var screenLessons in _lessonsByScreen.Values)
        {
            screenLessons.Sort((FtueLessonModel a, FtueLessonModel b) => { return a.Priority.CompareTo(b.Priority); });
        }
    }

    void LoadCachedLessons()
    {
        // The two loads finish through separate callbacks. A cached completion set replaces the
        // in-memory one as a whole.
        LocalStorage.GetObjectAsync<HashSet<string>>(CachedCompletedLessonssFilename, (HashSet<string> cachedCompletions) =>
        {
            if (cachedCompletions != null)
            {
                _completedLessons = cachedCompletions;
                RaisePropertyChanged("CompletedLessons");
            }
        });
        LocalStorage.GetObjectAsync<FtueLessonsResponse>(CachedLessonsFilename, (FtueLessonsResponse cachedLessons) =>
        {
            if (cachedLessons != null)
            {
                HandleLessonsResponse(cachedLessons);
            }
            // The server fetch runs whether or not a cached lesson list exists.
            UpdateLessons();
        });
    }

    public void UpdateLessons()
    {
        var request = CommonServiceFactory.GetService<DiceNetworkRequestFactory>().GetFtueLessons(response =>
        {
            // On an error the cached lessons stay in place, and "Lessons" is still raised so
            // listeners hear back.
            if (response != null && response.Error != null)
            {
                Debug.LogError("Failed to get lessons for user: " + response.Error);
                RaisePropertyChanged("Lessons");
                return;
            }

            HandleLessonsResponse(response.Data);

            // Caches the response so the next launch has lessons before the server answers.
            LocalStorage.SaveObjectAsync(CachedLessonsFilename, response.Data);
            RaisePropertyChanged("Lessons");
        });
        NetworkService.QueueNetworkRequest(request);
    }
}
