/*
 * Round-trips three objects through LocalStorage as a Unity integration test. Each object is
 * written with SaveObjectAsync to the same file name. The coroutine then yields frame by frame
 * until that save's completion callback clears a shared flag, and only then reads the object back
 * with GetObject and compares its fields with the original. Because every save reuses one file
 * name, each read has to follow its own save's callback, or it could see the previous object.
 */
using System;
using System.Collections;
using Dice.Client.LocalDtos;
using TorneVik.Client.Services;
using TorneVik.Common;
using UnityEngine;

public class LocalStorageTests : MonoBehaviour
{
    private IEnumerator Start()
    {
        var start = DateTime.Now;

        // ValidTo holds the current time, and DateTime equality compares ticks, so the stored form
        // must keep full tick precision for the later check to pass.
        var testAchievement = new AchievementWithProgress { MetricProgress = 10, Status = AchievementStatus.Complete, ValidTo = start }; ;
        // One flag serves all three saves: each completion lambda captures it, and it is set back
        // to true before each new save.
        var isWorking = true;
        TorneVik.Client.Services.LocalStorage.SaveObjectAsync("Eraseme.dat", testAchievement, () => isWorking = false);
        // Waits one frame per pass with no timeout, so a callback that never fires leaves the test
        // waiting.
        while (isWorking)
        {
            yield return null;
        }

        var restoredAchievement = TorneVik.Client.Services.LocalStorage.GetObject<AchievementWithProgress>("Eraseme.dat");
        IntegrationTest.Assert(restoredAchievement != null, "Restored null achievement!");
        IntegrationTest.Assert(restoredAchievement.MetricProgress == 10, "Failed to roundtrip MetricProgress!");
        IntegrationTest.Assert(restoredAchievement.Status == AchievementStatus.Complete, "Failed to roundtrip Status!");
        IntegrationTest.Assert(restoredAchievement.ValidTo == start, "Failed to roundtrip ValidTo!");

        var testObject = new Response<UserLoginResponse>();
        // The nested generic wrapper's Data carries a string, a bool and a second string, and each
        // is compared after the read.
        testObject.Data = new UserLoginResponse() { Email = "unit.tester@mail.example", ShowAds = true, SecretKey = "shhh" };
        isWorking = true;
        TorneVik.Client.Services.LocalStorage.SaveObjectAsync("Eraseme.dat", testObject, () => isWorking = false);

        while (isWorking)
        {
            yield return null;
        }

        var restored = TorneVik.Client.Services.LocalStorage.GetObject<Response<UserLoginResponse>>("Eraseme.dat");
        IntegrationTest.Assert(restored != null, "Restored null!");
        IntegrationTest.Assert(restored.Data != null, "Restored with null data!");
        IntegrationTest.Assert(restored.Data.Email != null, "Restored with null Email!");
        IntegrationTest.Assert(restored.Data.SecretKey != null, "Restored with null SecretKey!");
        IntegrationTest.Assert(restored.Data.Email == testObject.Data.Email, $"Restored with email of [{restored.Data.Email}] instead of [{testObject.Data.Email}]!");
        IntegrationTest.Assert(restored.Data.ShowAds == testObject.Data.ShowAds, $"Restored with ShowAds of [{restored.Data.ShowAds}] instead of [{testObject.Data.ShowAds}]!");
        IntegrationTest.Assert(restored.Data.SecretKey == testObject.Data.SecretKey, $"Restored with SecretKey of [{restored.Data.SecretKey}] instead of [{testObject.Data.SecretKey}]!");

        var testDto = new TestDto() { Name = "Flibber", Size = 12 };
        isWorking = true;
        TorneVik.Client.Services.LocalStorage.SaveObjectAsync("Eraseme.dat", testDto, () => isWorking = false);
        while (isWorking)
        {
            yield return null;
        }

        var restoredTestDto = TorneVik.Client.Services.LocalStorage.GetObject<TestDto>("Eraseme.dat");
        IntegrationTest.Assert(restoredTestDto != null, "Restored Test Dto was null!");
        IntegrationTest.Assert(restoredTestDto.Name == testDto.Name, "Restored Test Dto had mismatched name!");
        IntegrationTest.Assert(restoredTestDto.Size == testDto.Size, "Restored Test Dto had mismatched size!");

        IntegrationTest.Pass();
    }
}
