/*
 * Checks RefCountedLRUCache<string,string>, whose capacity of 100 is measured in the sizes passed
 * to Set, across four scenarios separated by Clear. Entries count against capacity from the moment
 * they are Set. The test expects only released entries to be evicted, least recently used first,
 * and only as many as needed to fit the new entry.
 */
using System;
using Dice.Client;
using UnityEngine;

public class LRUCacheTests : MonoBehaviour
{
	void Start()
	{
		var lru = new RefCountedLRUCache<string, string>(100);
		lru.Set("Key 10", "Value 10", 10);
		lru.Set("Key 20", "Value 20", 20);
		lru.Set("Key 30", "Value 30", 30);
		
		IntegrationTest.Assert(lru.Count == 3);
		
		IntegrationTest.Assert(lru.Get("Key 10") == "Value 10");
		IntegrationTest.Assert(lru.Get("Key 20") == "Value 20");
		IntegrationTest.Assert(lru.Get("Key 30") == "Value 30");
		IntegrationTest.Assert(lru.Get("Key 60") == null);
		
		lru.Release("Key 10");
		lru.Release("Key 20");
		lru.Release("Key 30");
		
		IntegrationTest.Assert(lru.Count == 3);
		
		// Sizes 10+20+30+60 = 120 exceed 100, so the two oldest released entries go: dropping 10
		// and 20 leaves 90, and Key 30 stays.
		lru.Set("Key 60", "Value 60", 60);
		
		Debug.Log("Count is " + lru.Count);
		IntegrationTest.Assert(lru.Count == 2);
		
		IntegrationTest.Assert(lru.Get("Key 60") == "Value 60");
		IntegrationTest.Assert(lru.Get("Key 10") == null);
		IntegrationTest.Assert(lru.Get("Key 20") == null);
		IntegrationTest.Assert(lru.Get("Key 30") == "Value 30");
		
		
		lru.Clear();
		lru.Set("Key 1", "Value 1", 33);
		lru.Set("Key 2", "Value 2", 33);
		lru.Set("Key 3", "Value 3", 33);
		
		IntegrationTest.Assert(lru.Count == 3);
		
		lru.Release("Key 1");
		lru.Release("Key 2");
		lru.Release("Key 3");
		
		IntegrationTest.Assert(lru.Count == 3);
		
		// 99 + 2 = 101; evicting Key 1 alone brings the total to 68, so Count stays 3.
		lru.Set("Key 4", "Value 4", 2);
		
		IntegrationTest.Assert(lru.Count == 3);
		IntegrationTest.Assert(lru.Get("Key 1") == null);
		IntegrationTest.Assert(lru.Get("Key 2") == "Value 2");
		IntegrationTest.Assert(lru.Get("Key 3") == "Value 3");
		IntegrationTest.Assert(lru.Get("Key 4") == "Value 4");
		
		
		lru.Clear();
		lru.Set("Key 1", "Value 1", 33);
		lru.Set("Key 2", "Value 2", 33);
		lru.Set("Key 3", "Value 3", 33);
		
		lru.Release("Key 1");
		lru.Release("Key 2");
		lru.Release("Key 3");
		
		// Reading Key 1 makes it the most recently used, so Key 2 is the one evicted this time.
		lru.Get("Key 1");
		
		lru.Set("Key 4", "Value 4", 2);
		
		IntegrationTest.Assert(lru.Count == 3);
		IntegrationTest.Assert(lru.Get("Key 1") == "Value 1");
		IntegrationTest.Assert(lru.Get("Key 2") == null);
		IntegrationTest.Assert(lru.Get("Key 3") == "Value 3");
		IntegrationTest.Assert(lru.Get("Key 4") == "Value 4");
		
		lru.Clear();
		var numEvictions = 0;
		lru.OnEvict = delegate(string obj)
		{
			++numEvictions;
		};
		lru.Set("Key 1", "Value 1", 33);
		lru.Set("Key 2", "Value 2", 33);
		lru.Set("Key 3", "Value 3", 33);
		// The four entries total 132, over capacity, yet nothing is evicted while all of them are
		// still referenced.
		lru.Set("Key 4", "Value 4", 33);
		
		IntegrationTest.Assert(lru.Count == 4);
		lru.Release("Key 1");
		// The total is 133 against 100: released Key 1 is evicted, leaving exactly 100 after one
		// eviction.
		lru.Set("Key 5", "Value 5", 1);
		IntegrationTest.Assert(lru.Count == 4);
		IntegrationTest.Assert(lru.Get("Key 1") == null);
		IntegrationTest.Assert(numEvictions == 1);
		
		lru.Release("Key 2");
		lru.Release("Key 3");
		
		// Released Key 2 and Key 3 both go, but Key 4, Key 5 and the new 1000-sized entry are
		// held, so the cache stays over capacity with 3 entries and 3 evictions.
		lru.Set("Key 6", "Value 6", 1000);
		IntegrationTest.Assert(lru.Count == 3);
		IntegrationTest.Assert(numEvictions == 3);
		IntegrationTest.Assert(lru.Get("Key 1") == null);
		IntegrationTest.Assert(lru.Get("Key 2") == null);
		IntegrationTest.Assert(lru.Get("Key 3") == null);
		
		IntegrationTest.Pass();
	}
}
