using System.Collections.Generic;

public static class DictionaryExtensions
{
	/// <summary>
	/// Adds the key or replaces its value.
	/// </summary>
	public static void Set<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
	{
		dictionary[key] = value;
	}
}
