/*
 * Integration test for DiskBasedCache that runs a synchronous round trip and then an asynchronous
 * one, calling Pass after both coroutines end. Each round trip stores a TestDto under one key and
 * reads it back. It then calls GetOrCreate on a second key and checks that the result equals what
 * the cache returns for that key. Both stages use the same keys, so the asynchronous stage starts
 * with the entries the synchronous one wrote.
 */
using System.Collections;
using Dice.Client.LocalDtos;
using UnityEngine;
using TorneVik.Client.Services;

public class DiskBasedCacheTests : MonoBehaviour
{
    private IEnumerator Start()
    {
        yield return StartCoroutine(TestSynchronousCache());
        yield return StartCoroutine(TestAsynchronousCache());

        IntegrationTest.Pass();
    }

    private IEnumerator TestSynchronousCache()
    {
        yield return null;

        var key1 = new CacheKey("TestObject1", 1);
        var key2 = new CacheKey("TestObject2", 1);
        var testObject = new TestDto {Size = 2, Name = "This is a test"};

        DiskBasedCache.Set(key1, testObject);
        var restoredObject = DiskBasedCache.Get<TestDto>(key1);
        if (restoredObject == null)
        {
            IntegrationTest.Fail("Should have loaded the saved object");
            yield break;
        }

        // The restored copy is compared by Equals against the stored instance, so this check
        // depends on how TestDto defines equality.
        if (!restoredObject.Equals(testObject))
        {
            IntegrationTest.Fail("Restored object should have matched original");
            yield break;
        }

        // The factory result is then read back with Get, so it must be saved under key2 and not
        // only returned.
        var testObject2 = DiskBasedCache.GetOrCreate(key2, () => new TestDto {Size = 3, Name = "This is another test"});
        if (testObject2 == null)
        {
            IntegrationTest.Fail("Should have created a new object");
            yield break;
        }

        restoredObject = DiskBasedCache.Get<TestDto>(key2);
        if (testObject2 == null || !testObject2.Equals(restoredObject))
        {
            IntegrationTest.Fail("Should have restored the same data as was created and saved");
            yield break;
        }
    }

    private IEnumerator TestAsynchronousCache()
    {
        var isWaiting = true;
        var key1 = new CacheKey("TestObject1", 1);
        var key2 = new CacheKey("TestObject2", 1);
        var testObject = new TestDto {Size = 2, Name = "This is a test"};

        DiskBasedCache.Set(key1, testObject);
        DiskBasedCache.GetAsync<TestDto>(key1, restoredObject =>
        {
            if (restoredObject == null)
            {
                IntegrationTest.Fail("Should have loaded the saved object");
                return;
            }

            if (!restoredObject.Equals(testObject))
            {
                IntegrationTest.Fail("Restored object should have matched original");
                return;
            }

            var testObject2 = new TestDto {Size = 3, Name = "This is another test"};

            // The synchronous stage already wrote key2 with the same Size and Name as testObject2,
            // so an equal result is expected whether the factory runs or the stored value comes
            // back.
            DiskBasedCache.GetOrCreateAsync(key2, () => testObject2,
                restoredObject2 =>
                {
                    if (restoredObject2 == null || !testObject2.Equals(restoredObject2))
                    {
                        IntegrationTest.Fail("Should have restored the same data as was created and saved");
                        return;
                    }

                    isWaiting = false;
                });
        });

        // Polls each frame until the innermost callback clears isWaiting.
        while (isWaiting)
        {
            yield return null;
        }
    }
}
