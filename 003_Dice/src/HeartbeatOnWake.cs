/*
 * When the app resumes from pause and a user is logged in, queues a heartbeat time-sync request.
 * The check that UserService exists means a resume before that service is registered sends
 * nothing.
 */
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using Dice.Client.Modules.Networking;

public class HeartbeatOnWake : MonoBehaviour
{
    private void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus && CommonServiceFactory.ServiceExists<UserService>()
                         && CommonServiceFactory.GetService<UserService>().IsLoggedIn)
        {
            NetworkService.QueueNetworkRequest(CommonServiceFactory.GetService<DiceNetworkRequestFactory>().HeartbeatTimeSync());
        }
    }
}
