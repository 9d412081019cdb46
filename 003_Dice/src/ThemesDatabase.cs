/*
 * Holds the project's theme settings as a ScriptableObject loaded from the Resources entry
 * "ThemesDatabase". Every load runs SetDefaultPaths, which fills absolute asset paths for the
 * active theme under Application.dataPath. It fills the same kinds of paths for each listed Theme,
 * under a Themes folder two levels above dataPath. CurrentTheme does not read the asset; it always
 * returns Yahtzee.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// this object is the actual ScriptableObject that is saved as an asset.
[Serializable]
public class ThemesDatabase : ScriptableObject
{
    /// <summary>
    /// The plain suffixes are appended to Application.dataPath for the active theme, and the
    /// Specific ones to each theme's own folder.
    /// </summary>
    private static readonly string _relativeThemeArtFolderPath = "/Art";
    private static readonly string _relativeThemeFontsFolderPath = "/Art/Fonts";

    private static readonly string _relativeThemeSpritesheetFolderPath = "/TextMesh Pro/Resources/Sprite Assets";
    private static readonly string _relativeAppIconFolderPath = "/Plugins";
    private static readonly string _relativeThemeColorDatabasePath = "/Resources/ActiveColorDatabase.asset";
    private static readonly string _relativeSplashScreenListPath = "/Art/SplashScreen/SplashScreenLists.asset";

    private static readonly string _relativeSpecificThemeArtFolderPath = "/Art";
    private static readonly string _relativeSpecificThemeSpritesheetFolderPath = "/TMPSpritesheet";
    private static readonly string _relativeSpecificThemeAppIconFolderPath = "/Plugins";
    private static readonly string _relativeSpecificThemeColorDatabasePath = "/ActiveColorDatabase.asset";
    private static readonly string _relativeSpecificSplashScreenListPath = "/Art/SplashScreen/SplashScreenLists.asset";

    public enum Themes{
        Dice,
        Yahtzee,
        Ellen
    };

    public static Themes CurrentTheme {
        get{
            return Themes.Yahtzee;
        }
    }
    public string activeArtFolderPath;
    public string activeFontsFolderPath;
    public string activeCommodityItemSpritesheetPath;
    public string activeAppIconPath;
    public string activeColorDatabasePath;
    public string activeSplashScreenListPath;

    public List<Theme> themes;

    private static readonly string _activeDatabasePath = "ThemesDatabase";
    

    private static ThemesDatabase _loadedAsset;

    /// <summary>
    /// Loads on first access; ReloadDatabase also recomputes every path from the current
    /// Application.dataPath.
    /// </summary>
    public static ThemesDatabase Asset {
        get {
            if (_loadedAsset == null){
                ReloadDatabase();
            }
            return _loadedAsset;
        }
    }

    public static void ReloadDatabase(){
        _loadedAsset = Resources.Load<ThemesDatabase>(_activeDatabasePath);
        _loadedAsset.SetDefaultPaths();
    }

    public void SetDefaultPaths(){
        activeArtFolderPath = Application.dataPath + _relativeThemeArtFolderPath;
        activeFontsFolderPath = Application.dataPath + _relativeThemeFontsFolderPath;
        activeCommodityItemSpritesheetPath = Application.dataPath + _relativeThemeSpritesheetFolderPath;
        activeAppIconPath = Application.dataPath + _relativeAppIconFolderPath;
        activeColorDatabasePath = Application.dataPath + _relativeThemeColorDatabasePath;
        activeSplashScreenListPath = Application.dataPath + _relativeSplashScreenListPath;

        // Null entries in the list are skipped.
        foreach (Theme theme in themes){
            if (theme != null){
                // Cuts dataPath at its last slash and also drops the character before it; the next
                // line then cuts at the previous slash, which lands two folders up. Example:
                // "/proj/Client/Assets" gives "/proj/Clien", then "/proj", so a Yahtzee theme
                // resolves to "/proj/Themes/Yahtzee".
                string trimmedPath = Application.dataPath.Substring(0, Application.dataPath.LastIndexOf("/") - 1);
                string trimmedPath2 = trimmedPath.Substring(0, trimmedPath.LastIndexOf("/"));
                // The folder name is the enum name, so a theme folder must be named exactly Dice,
                // Yahtzee or Ellen.
                string specificPath = trimmedPath2 + "/Themes/" + theme.theme.ToString();

                theme.artFolderPath = specificPath + _relativeSpecificThemeArtFolderPath;
                // Uses the shared fonts suffix, giving the theme folder plus /Art/Fonts.
                theme.fontsFolderPath = specificPath + _relativeThemeFontsFolderPath;
                theme.commodityItemSpritesheetPath = specificPath + _relativeSpecificThemeSpritesheetFolderPath;
                theme.appIconFolderPath = specificPath + _relativeSpecificThemeAppIconFolderPath;
                theme.colorDatabasePath = specificPath + _relativeSpecificThemeColorDatabasePath;
                theme.splashScreenListPath = specificPath + _relativeSpecificSplashScreenListPath;
            }
        }
    }
}

/// <summary>
/// SetDefaultPaths overwrites all six path fields on each load, so only theme keeps the value
/// stored in the asset.
/// </summary>
[Serializable]
public class Theme
{
    public ThemesDatabase.Themes theme;
    public string artFolderPath;
    public string fontsFolderPath;
    public string commodityItemSpritesheetPath;
    public string appIconFolderPath;
    public string colorDatabasePath;
    public string splashScreenListPath;
}
