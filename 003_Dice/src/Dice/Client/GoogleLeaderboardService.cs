/*
 * Sends the device player's score to a leaderboard through the Android activity when a game ends,
 * and opens that leaderboard on request. Init is a coroutine that waits one frame and then
 * subscribes to GameOverEvent. Scores are sent only while GoogleAuthManager reports a logged-in
 * state.
 */
using System.Collections;

using UnityEngine;

namespace Dice.Client
{
    public class GoogleLeaderboardService
    {
        static string leaderboardId = "YOUR_LEADERBOARD_ID";

        public static IEnumerator Init()
        {
            yield return null;

            TorneVik.Client.Services.DomainEvents.RegisterDomainEventHandler<GameOverEvent>(
                (evt) =>
                {
                    // Skips games that have no device player, scores of zero or less, and games
                    // flagged IsDms. The GoogleAuthManager service is looked up each time a game
                    // ends, so it must be registered by then.
                    if (TorneVik.Common.CommonServiceFactory.GetService<GoogleAuthManager>().IsLoggedIn
                        && evt.Game != null && evt.Game.DevicePlayer != null
                        && evt.Game.DevicePlayer.Score > 0 && !evt.Game.IsDms)
                    {
                        SendScore(evt.Game.DevicePlayer.Score);
                    }
                });
        }

        private static void SendScore(int score)
        {
            using (var unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var activity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // The leaderboard id is passed to the activity together with the score.
                activity.Call("sendToGoogleLeaderboard", leaderboardId, score);
            }
        }

        public static void ShowLeaderboard()
        {
            Debug.Log("GoogleLeaderboardService ShowLeaderboard...");

            using (var unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var activity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                activity.Call("showLeaderboard", leaderboardId);
            }

            Debug.Log("GoogleLeaderboardService ShowLeaderboard finished");
        }
    }
}
