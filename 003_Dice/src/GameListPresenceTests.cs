/*
 * Logs in, loads a list of games from TestGameListPresence.json and turns on the presence feature.
 * For both players of every game, it checks that GetPresenceString matches the sprite tag the test
 * expects for that player's presence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TorneVik;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Common.Presence;
using TorneVik.Dice.Common;

public class GameListPresenceTests : MonoBehaviour
{
    IEnumerator Start()
    {
        yield return null;
        yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());

        var testData = TestData.GetTestObject<List<GameDto>>("TestGameListPresence.json");
        if (testData == null)
        {
            IntegrationTest.Fail("Game list data came back null. Check that TestGameListPresence.json in TestData has not been deleted.");
        }

        // The feature is set before any presence string is read, so every comparison below runs
        // with it on.
        Singleton<FeatureService>.Instance.SetFeature("presence");

        foreach (GameDto game in testData)
        {
            PlayerDto[] players = new PlayerDto[]{game.Player1, game.Player2};
            foreach (PlayerDto player in players)
            {
                string expectedString = GetExpectedPresenceString(player.Presence);
                IntegrationTest.Assert(player.GetPresenceString() == GetExpectedPresenceString(player.Presence),
                    "Player " + player.Name + " ought to have " + expectedString + " presence");
            }
        }

        IntegrationTest.Pass();
    }

    /// <summary>
    /// Maps Available to the green sprite tag and Away to the yellow one; a null presence or any
    /// other status yields an empty string.
    /// </summary>
    private string GetExpectedPresenceString(PresenceDto presence)
    {
        string result = string.Empty;
        if (presence != null)
        {
            switch (presence.Status)
            {
                case PresenceStatus.Available:
                    result = "<sprite name=\"PresenceGreen\">";
                    break;
                case PresenceStatus.Away:
                    result = "<sprite name=\"PresenceYellow\">";
                    break;
            }
        }
        return result;
    }
}
