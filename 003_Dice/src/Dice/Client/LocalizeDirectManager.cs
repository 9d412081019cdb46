using UnityEngine;
using TorneVik.Common;
using TorneVik.Client.Services;
using Cymetec;

namespace Dice.Client
{
    /// <summary>
    /// Registers itself as a service on Start rather than Awake, so lookups made before the first
    /// frame will not find it.
    /// </summary>
    [RegisteredSingleton]
    public class LocalizeDirectManager : MonoBehaviour
    {
        void Start()
        {
            CommonServiceFactory.Register(this);
        }
    }
}

/// <summary>
/// This class represents a localized string so we can send it over to LocalizeDirectService util with this data.
/// </summary>
public class LocalizeDirectString
{
    /// <summary>
    /// Lookup key, the same one used by LocalizationManager.GetString.
    /// </summary>
    public string Key { get; set; }

    public string EnglishDefaultText { get; set; }

    public string LocalizedValue { get; set; }

    /// <summary>
    /// LocalizeDirect wants us to send language codes as ISO 639-1 two letter codes
    /// </summary>
    public string LanguageCode { get; set; }

    /// <summary>
    /// Marks whether the key already exists remotely.
    /// </summary>
    public bool IsInLocalizeDirect { get; set; }

    /// <summary>
    /// Optional. Supported when not devided by language instances no English .Po
    /// </summary>
    public string Context { get; set; }
}
