/*
 * Logs in if needed, builds a PlayerDto whose Rolls hold four arrays of five dice each, and then
 * reports the result held in overallPass, which stays true throughout.
 */
using System.Collections;
using UnityEngine;
using Dice.Client;
using TorneVik;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class GameRollDataTests : MonoBehaviour
{
	IEnumerator Start ()
	{
		yield return null;

		// wait till CommonService is registered 
		yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized);

        if (!CommonServiceFactory.GetService<UserService>().IsLoggedIn) 
        {
			yield return StartCoroutine (TestAuthentication.LoginAsUnitTester());
        }

		bool overallPass = true;

		// Set up the test rolls
		Roll[][] testRollsArray = new Roll[4][];

		for(int i = 0; i < 3; i++)
		{
			Roll[] rollArray = new Roll[5];

			for(int x = 0; x < 5; x++)
			{
                Roll roll = new Roll
                {
                    Die = x + 1,
                    Kept = false
                };
                // In rows 0 to 2 the dice read 1, 2, 3, 4, 5 and only the last one, the 5, is
                // kept.
                if(x == 4) {roll.Kept = true;}

				rollArray[x] = roll;
			}

			testRollsArray[i] = rollArray;
		}

		// Set up fourth roll, kept first
		Roll[] rollArray1 = new Roll[5];

		for(int x = 0; x < 5; x++)
		{
            Roll roll = new Roll
            {
                Die = 5 - x,
                Kept = false
            };
            // Row 3 reverses the order to 5, 4, 3, 2, 1, so the kept die is again the 5 but now
            // comes first.
            if (x == 0) {roll.Kept = true;}
			rollArray1[x] = roll;
		}

		testRollsArray[3] = rollArray1;

		// Set up the test PlayerDto with the testRollsArray
		PlayerDto testPlayer = new PlayerDto
        {
            Rolls = testRollsArray
        };

        if(overallPass)
		{
			IntegrationTest.Pass();
		}
		else {
			IntegrationTest.Fail("GameRollData integration tests failed with errors.");
		}


		yield return null;
	}
}
