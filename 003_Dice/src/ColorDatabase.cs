/*
 * A ScriptableObject list of keyed colors, loaded once from Resources as a shared asset and
 * mirrored into a dictionary for lookup by key. RecreateDictionary sorts the serialized list by
 * key and rebuilds the dictionary. Asset, ReloadDatabase, SaveDatabase and AddNewDatabaseEntry all
 * call it, so GetEntry only sees list changes after one of them runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ColorDatabase : ScriptableObject
{
    public ColorDatabase()
    {
    }

    private static readonly string activeDatabasePath = "ActiveColorDatabase";
    public static bool liveModeEnabled = false;
    public static List<IColorAccessorInterface> accessorsToUpdate = new List<IColorAccessorInterface>();

    [SerializeField]
    private List<ColorDatabaseEntry> colorLibrary;
    private Dictionary<string, ColorDatabaseEntry> colorDictionary;

    /// <summary>
    /// Shared instance behind Asset, loaded on first access and replaced whenever ReloadDatabase
    /// runs.
    /// </summary>
    private static ColorDatabase _loadedAsset;

    public static ColorDatabase Asset
    {
        get
        {
            if (_loadedAsset == null)
            {
                _loadedAsset = Resources.Load<ColorDatabase>(activeDatabasePath);
                _loadedAsset.RecreateDictionary();
            }
            return _loadedAsset;
        }
    }

    public static void ReloadDatabase()
    {
        _loadedAsset = Resources.Load<ColorDatabase>(activeDatabasePath);
        _loadedAsset.RecreateDictionary();
    }

    public void SaveDatabase()
    {
        RecreateDictionary();
    }

    /// <summary>
    /// Returns null when the key is absent or when the dictionary has not been built yet.
    /// </summary>
    public ColorDatabaseEntry GetEntry(string key)
    {
        ColorDatabaseEntry retValue = null;
        if (colorDictionary != null)
        {
            colorDictionary.TryGetValue(key, out retValue);
        }
        return retValue;
    }

    public List<ColorDatabaseEntry> GetColorLibrary()
    {
        return colorLibrary;
    }

    /// <summary>
    /// ToDictionary throws if two entries share a key, so every key in the list must be unique.
    /// </summary>
    public void RecreateDictionary()
    {
        colorLibrary = colorLibrary.OrderBy(x => x.entryKey).ToList();
        colorDictionary = colorLibrary.ToDictionary(x => x.entryKey, x => x);
    }

    public void AddNewDatabaseEntry()
    {
        if (_loadedAsset == null)
        {
            ReloadDatabase();
        }

        ColorDatabaseEntry lastEntry = colorLibrary.LastOrDefault();
        ColorDatabaseEntry newEntry = new ColorDatabaseEntry();
        // Because the list was sorted, the last entry has the greatest key: a last key "blue"
        // gives "blue2", and an empty list gives "new key".
        newEntry.entryKey = lastEntry != null && !string.IsNullOrEmpty(lastEntry.entryKey) ? lastEntry.entryKey + "2" : "new key";

        colorLibrary.Add(newEntry);
        RecreateDictionary();
    }

    public void RemoveLastEntry()
    {
        // Throws on an empty list, and the dictionary keeps the removed key until
        // RecreateDictionary runs.
        RemoveEntryAtIndex(colorLibrary.Count - 1);
    }

    private void RemoveEntryAtIndex(int index)
    {
        colorLibrary.RemoveAt(index);
    }
}

[Serializable]
public class ColorDatabaseEntry
{
    public string entryKey;
    public Color colorValue;
}
