using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Easily change which splash screens are shown. The ScriptableObject can be created through the Assets->Create menu.
/// </summary>
[CreateAssetMenu]
public class SplashScreenLists : ScriptableObject {
    [SerializeField]
    private List<Sprite> _splashScreensPhone;

    [SerializeField]
    private List<Sprite> _splashScreensTablet;

    /// <summary>
    /// When set, the shower leaves the last screen up until every scene has loaded instead of
    /// timing it out.
    /// </summary>
    [SerializeField]
    [Tooltip("Delay the last splash screen till the app has finished loading.")]
    private bool _delayLastScreenTillLoaded;

    public List<Sprite> SplashScreensPhone {
        get {
            return _splashScreensPhone;
        }
    }

    public List<Sprite> SplashScreensTablet {
        get {
            return _splashScreensTablet;
        }
    }

    public bool DelayLastScreenTillLoaded {
        get { return _delayLastScreenTillLoaded; }
    }
}
