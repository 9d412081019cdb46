/*
 * Tests a disk cache with a MaxSize of 100. It checks misses and hits for two image URLs, then
 * fills the cache past its limit with nine more 10-byte entries, restarts it, and asserts which
 * entries survived. Writes land asynchronously, so each step pauses after SaveChanges, polls
 * LocalStorage.IsWriting, or uses VerifyFile to wait for the file.
 */
using UnityEngine;
using System.Collections;
using TorneVik.Client.Services;
using System.IO;
using Dice.Client.Infrastructure;

public class DiskLRUCacheTests : MonoBehaviour
{
	IEnumerator Start()
	{
		yield return null;

		DiskLRUCache cache = new DiskLRUCache ("Tests");
		cache.MaxSize = 100;
		// The test makes no cache call until IsReady turns true, and the loop below polls it once
		// per frame.
		cache.Start ();

		while (!cache.IsReady) 
		{
			yield return null;
		}

		// DeleteAll empties entries left by an earlier run, so the first Get below must miss and
		// return null.
		cache.DeleteAll ();

		string url = "http://images.net/foo1%20bar.png";
		string filename = cache.Get (url);
		IntegrationTest.Assert (filename == null, "Should have received null for net-yet-cached image");

		// Put returns the path of the file for the 10-byte payload, and VerifyFile then waits for
		// that path to hold 10 bytes.
		filename = cache.Put (url, new byte[10], "image/png");
		cache.SaveChanges ();
		yield return new WaitForSeconds (1);	// Give the memory writer a chance to go

		yield return StartCoroutine (VerifyFile (filename, 10));

		filename = cache.Get (url);
		cache.SaveChanges ();
		yield return new WaitForSeconds (1);	// Give the memory writer a chance to go

		IntegrationTest.Assert (filename != null && File.Exists (filename), "Should have found existing filename for cached image");

		url = "http://images.net/stuf/foo2%20bar.png";
		filename = cache.Get (url);
		cache.SaveChanges ();
		yield return new WaitForSeconds (1);	// Give the memory writer a chance to go
		IntegrationTest.Assert (filename == null, "Should have received null for net-yet-cached image 2");

		filename = cache.Put (url, new byte[10], "image/png");

		yield return StartCoroutine (VerifyFile (filename, 10));

		filename = cache.Get (url);
		cache.SaveChanges ();
		yield return new WaitForSeconds (1);	// Give the memory writer a chance to go

		IntegrationTest.Assert (filename != null && File.Exists (filename), "Should have found existing filename for cached image 2");

		// Eleven 10-byte entries are put in all (two images and nine fillers), which is 110
		// against a MaxSize of 100.
		for (int i = 0; i < 9; i++) 
		{
			url = "http://images.net/stuf/filler" + i + ".png";
			cache.Put (url, new byte[10], "image/png");
			yield return null;
		}

		cache.SaveChanges ();
		yield return new WaitForSeconds (1);	// Give the memory writer a chance to go

		// The restart below should see what was written, so this waits in half-second steps until
		// LocalStorage reports no write in progress.
		while (LocalStorage.IsWriting) 
		{
			yield return new WaitForSeconds (.5f);
		}

		cache.Stop ();
		cache.Start ();

		while (!cache.IsReady) 
		{
			yield return null;
		}

		// After the restart only filler4 to filler8 are expected to remain (50 of the 110 put);
		// the two images and filler0 to filler3 must be gone.
		IntegrationTest.Assert (cache.Get ("http://images.net/foo1%20bar.png") == null, "Eviction failed 1");
		IntegrationTest.Assert (cache.Get ("http://images.net/stuf/foo2%20bar.png") == null, "Eviction failed 2");
		IntegrationTest.Assert (cache.Get ("http://images.net/stuf/filler0.png") == null, "Eviction failed 3");
		IntegrationTest.Assert (cache.Get ("http://images.net/stuf/filler1.png") == null, "Eviction failed 4");
		IntegrationTest.Assert (cache.Get ("http://images.net/stuf/filler2.png") == null, "Eviction failed 5");
		IntegrationTest.Assert (cache.Get ("http://images.net/stuf/filler3.png") == null, "Eviction failed 6");
		IntegrationTest.Assert (cache.Get ("http://images.net/stuf/filler4.png") != null, "Eviction failed 7");
		IntegrationTest.Assert (cache.Get ("http://images.net/stuf/filler5.png") != null, "Eviction failed 8");
		IntegrationTest.Assert (cache.Get ("http://images.net/stuf/filler6.png") != null, "Eviction failed 9");
		IntegrationTest.Assert (cache.Get ("http://images.net/stuf/filler7.png") != null, "Eviction failed 10");
		IntegrationTest.Assert (cache.Get ("http://images.net/stuf/filler8.png") != null, "Eviction failed 11");

		cache.SaveChanges ();
		while (LocalStorage.IsWriting) 
		{
			yield return new WaitForSeconds (.5f);
		}
		cache.Stop ();
		cache.DeleteAll ();

		while (LocalStorage.IsWriting) 
		{
			yield return new WaitForSeconds (.5f);
		}

		IntegrationTest.Pass ();
	}

    /// <summary>
    /// Polls each frame for up to 5 seconds of game time. Once the file exists its length is
    /// asserted and polling stops; if it never appears, the final assertion fails, naming the path.
    /// </summary>
    private IEnumerator VerifyFile(string filename, int length)
    {
        float startTime = Time.time;
        bool isVerified = false;
        // Writing underlying file might or might not be complete when SaveChanges() is called. 
        // We need to check asynchronously that the file was actually written.
        while (!isVerified && (Time.time - startTime < 5.0f))
        {
            if (File.Exists(filename))
            {
                IntegrationTest.Assert(File.ReadAllBytes(filename).Length == length, 
                    "Should have had " + length + " bytes in file");
                isVerified = true;
            }
            yield return null;
        }
        IntegrationTest.Assert(isVerified, "Failed to verify expected file [" + filename + "] with length " + length);
    }
}
