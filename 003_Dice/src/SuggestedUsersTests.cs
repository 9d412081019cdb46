/*
 * Logs in as the shared unit-test account, logs the live suggested users from
 * SuggestedUsersManager, then loads five fixture users from TestSuggestedUsers.json and checks how
 * their presence is rendered. The presence checks run only when FeatureService reports the
 * "presence" feature; otherwise the test passes after the logging step. With the settings toggle
 * on, the expected mapping is Away to the PresenceYellow sprite tag, Available to PresenceGreen,
 * and Busy, Unknown or a null Presence to an empty string. Turning the toggle off afterwards must
 * make even the Away user return an empty string, so GetPresenceString is expected to read the
 * setting at call time.
 */
using System.Collections;
using System.Collections.Generic;
using Dice.Client;
using Dice.Client.Modules.Game;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class SuggestedUsersTests : MonoBehaviour
{
    private IEnumerator Start()
    {
        // Postpones the test by one frame before logging in.
        yield return null;
        // Runs the login coroutine to completion, so the services read below are used only after
        // the test account is logged in.
        yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());
        
        var suggestedUserManager = CommonServiceFactory.GetService<SuggestedUsersManager>();

        // The list constructor copies the manager's entries into a new list, so the loop
        // enumerates that copy rather than the manager's own collection.
        var suggestedUsers = new List<SuggestedUser>(suggestedUserManager.SuggestedUsers);
        foreach (var suggestedUser in suggestedUsers)
        {
            Debug.Log("Suggested user: " + suggestedUser);
        }

        // Entries are read by position below: indices 0 to 4 must exist in this order, or the list
        // indexer throws ArgumentOutOfRangeException.
        var suggestedUsersFromFile = TestData.GetTestObject<List<SuggestedUser>>("TestSuggestedUsers.json");
            
        if (suggestedUsersFromFile == null)
            IntegrationTest.Fail("Suggested users data came back null. Check that TestSuggestedUsers.json in TestData has not been deleted.");
            
        if (Singleton<FeatureService>.Instance.HasFeature("presence"))
        {
            var settingsViewModel = CommonServiceFactory.GetService<SettingsViewModel>();

            // Turned on before any GetPresenceString call so the sprite tags are produced; it is
            // switched off again at the end of this block.
            settingsViewModel.TogglePresence = true;

            var suggestedUser1 = suggestedUsersFromFile[0];
            IntegrationTest.Assert(suggestedUser1 != null, "suggestedUser1 should not be null");
            IntegrationTest.Assert(suggestedUser1.Presence != null, "suggestedUser1 should not have a null presence");
            IntegrationTest.Assert(suggestedUser1.Presence.Status == TorneVik.Common.Presence.PresenceStatus.Away,
                "suggestedUser1 should have yellow presence");
            IntegrationTest.Assert(suggestedUser1.GetPresenceString() == "<sprite name=\"PresenceYellow\">",
                "suggestedUser1 presence string is incorrect: " + suggestedUser1.GetPresenceString());

            var suggestedUser2 = suggestedUsersFromFile[1];
            IntegrationTest.Assert(suggestedUser2 != null, "suggestedUser2 should not be null");
            IntegrationTest.Assert(suggestedUser2.Presence != null, "suggestedUser2 should not have a null presence");
            IntegrationTest.Assert(suggestedUser2.Presence.Status == TorneVik.Common.Presence.PresenceStatus.Available,
                "suggestedUser2 should have green presence");
            IntegrationTest.Assert(suggestedUser2.GetPresenceString() == "<sprite name=\"PresenceGreen\">",
                "suggestedUser2 presence string is incorrect: " + suggestedUser2.GetPresenceString());
            
            var suggestedUser3 = suggestedUsersFromFile[2];
            IntegrationTest.Assert(suggestedUser3 != null, "suggestedUser3 should not be null");
            IntegrationTest.Assert(suggestedUser3.Presence != null, "suggestedUser3 should not have a null presence");
            IntegrationTest.Assert(suggestedUser3.Presence.Status == TorneVik.Common.Presence.PresenceStatus.Busy, 
                "suggestedUser3 should have none presence");
            // Busy is expected to show no sprite even though the user has a presence object.
            IntegrationTest.Assert(suggestedUser3.GetPresenceString() == string.Empty, 
                "suggestedUser3 presence string is incorrect: " + suggestedUser3.GetPresenceString());
            
            var suggestedUser4 = suggestedUsersFromFile[3];
            IntegrationTest.Assert(suggestedUser4 != null, "suggestedUser4 should not be null");
            IntegrationTest.Assert(suggestedUser4.Presence != null, "suggestedUser4 should not have a null presence");
            IntegrationTest.Assert(suggestedUser4.Presence.Status == TorneVik.Common.Presence.PresenceStatus.Unknown, 
                "suggestedUser4 should have unknown presence");
            IntegrationTest.Assert(suggestedUser4.GetPresenceString() == string.Empty, 
                "suggestedUser4 presence string is incorrect: " + suggestedUser4.GetPresenceString());
            
            var suggestedUser5 = suggestedUsersFromFile[4];
            IntegrationTest.Assert(suggestedUser5 != null, "suggestedUser5 should not be null");
            // The fifth fixture user must deserialize with no presence at all, which covers the
            // null-presence case.
            IntegrationTest.Assert(suggestedUser5.Presence == null, "suggestedUser5 should have a null presence");
            IntegrationTest.Assert(suggestedUser5.GetPresenceString() == string.Empty, 
                "suggestedUser5 presence string is incorrect: " + suggestedUser5.GetPresenceString());

            settingsViewModel.TogglePresence = false;

            // Reads the same object as before; only the setting has changed, so the Away user must
            // now render nothing.
            suggestedUser1 = suggestedUsersFromFile[0];
            IntegrationTest.Assert(suggestedUser1.GetPresenceString() == string.Empty,
                "suggestedUser1 presence string is incorrect: " + suggestedUser1.GetPresenceString());
        }

        IntegrationTest.Pass();
    }
}
