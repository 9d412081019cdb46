/*
 * Logs in, subscribes to TowersManager property changes, asks it to update its towers, and passes
 * once a "Towers" change is raised.
 */
using System.Collections;
using Dice.Client;
using Dice.Client.Modules.Game;
using UnityEngine;
using TorneVik.Common;

/// <summary>
/// Tower Tests.
/// </summary>
public class TowersTests : MonoBehaviour
{
    /// <summary>
    /// Starts this instance.
    /// </summary>
    /// <returns>The start.</returns>
    private IEnumerator Start()
    {
        yield return null;
        yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());
        var updated = false;
        var towersManager = CommonServiceFactory.GetService<TowersManager>();
        // The handler is subscribed before UpdateTowers is called, so a change raised during that
        // call is not missed; other property names are ignored.
        towersManager.OnPropertyChanged += name =>
        {
            if (name == "Towers")
            {
                updated = true;
            }
        };
        towersManager.UpdateTowers();
        // Polls once per frame with no timeout until the handler sets updated.
        while (!updated)
        {
            yield return null;
        }
        IntegrationTest.Pass();
    }
}
