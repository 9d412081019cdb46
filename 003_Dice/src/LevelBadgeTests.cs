/*
 * Checks StaticImages.GetLevelBadgeImageIndexForLevel for levels 1 to 99 after logging in the test
 * user.
 */
using System.Collections;
using System.Collections.Generic;
using TorneVik.Common;
using UnityEngine;

public class LevelBadgeTests : MonoBehaviour
{
	IEnumerator Start()
	{
		// Wait a frame to let everything initialize
		yield return null;
		
		yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());
		
		var statImages = CommonServiceFactory.GetService<StaticImages>();
		
		// Each level must give an index from 0 to 29, and in this range the expected index is the
		// level's tens digit: levels 1 to 9 give 0 and 10 to 19 give 1, so level 45 must give 4
		// and levels 90 to 99 give 9.
		for (var level = 1; level < 100; ++level)
		{
			var index = statImages.GetLevelBadgeImageIndexForLevel(level);
			
			// The range check and the exact check share one message, so any failure shows the
			// level and the index it produced.
			IntegrationTest.Assert(index >= 0 && index <= 29, "Image for level " + level + " is incorrectly = " + index);
			
			if (level < 10)
			{
				IntegrationTest.Assert(index == 0, "Image for level " + level + " is incorrectly = " + index);
			}
			else if (level < 20)
			{
				IntegrationTest.Assert(index == 1, "Image for level " + level + " is incorrectly = " + index);
			}
			else if (level < 30)
			{
				IntegrationTest.Assert(index == 2, "Image for level " + level + " is incorrectly = " + index);
			}
			else if (level < 40)
			{
				IntegrationTest.Assert(index == 3, "Image for level " + level + " is incorrectly = " + index);
			}
			else if (level < 50)
			{
				IntegrationTest.Assert(index == 4, "Image for level " + level + " is incorrectly = " + index);
			}
			else if (level < 60)
			{
				IntegrationTest.Assert(index == 5, "Image for level " + level + " is incorrectly = " + index);
			}
			else if (level < 70)
			{
				IntegrationTest.Assert(index == 6, "Image for level " + level + " is incorrectly = " + index);
			}
			else if (level < 80)
			{
				IntegrationTest.Assert(index == 7, "Image for level " + level + " is incorrectly = " + index);
			}
			else if (level < 90)
			{
				IntegrationTest.Assert(index == 8, "Image for level " + level + " is incorrectly = " + index);
			}
			else
			{
				IntegrationTest.Assert(index == 9, "Image for level " + level + " is incorrectly = " + index);
			}
			
		}		
	
		IntegrationTest.Pass();
	}
}
