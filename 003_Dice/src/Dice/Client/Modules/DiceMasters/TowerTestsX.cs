/*
 * Pressing T once starts a coroutine that waits a frame, waits until services are initialized,
 * logs in as the unit tester, then requests towers and waits for a "Towers" property change before
 * logging each tower. The used flag keeps the sequence to one run per component.
 */
using System.Collections;
using Dice.Client.Modules.Game;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

namespace Dice.Client.Modules.DiceMasters
{
    public class TowerTestsX : MonoBehaviour
    {
        bool used = false;

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.T))
            {
                if (!used)
                {
                    // Set before starting the coroutine so later presses of T start no second run.
                    used = true;
                    StartCoroutine(StartX());
                }
            }
        }

        IEnumerator StartX()
        {
            yield return null;

            yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized);

            yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());

            var towersReceived = false;

            var towersManager =  CommonServiceFactory.GetService<TowersManager>();
            // Subscribing before UpdateTowers means a notification raised during that call is
            // still seen.
            towersManager.OnPropertyChanged += (name) =>
            {
                if ("Towers" == name)
                    towersReceived = true;
            };
            towersManager.UpdateTowers(null);
            // Polls once per frame; if "Towers" never fires, this waits forever.
            while (!towersReceived)
                yield return null;
            var msg=string.Empty;
            foreach (var tt in towersManager.Towers)
                msg += "Got tower: " + tt + "\n";
            Debug.Log(msg);
          
        }

    }
}
