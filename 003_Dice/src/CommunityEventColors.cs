/*
 * Holds the color theme for a community event: fixed default colors, plus instance colors that
 * begin as Color's zero value (transparent black). SetDefaultColors fills every instance color
 * from the defaults. SetEventColors then overrides only the colors whose keys appear in Metadata,
 * parsing each hex string after SwapArgbToRgba reorders it. Callers should fill Metadata and call
 * SetDefaultColors before SetEventColors; otherwise any color missing from Metadata stays zero.
 * The results are read through getter-only properties, so these two methods are the only way the
 * colors change.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A plain class, constructed with an empty Metadata. Its instance colors mean nothing until
/// SetDefaultColors or SetEventColors has run.
/// </summary>
public class CommunityEventColors
{
    // Default colors
    public static readonly Color DefaultHeaderTextColor = new Color32(0x2B, 0x4E, 0x65, 0xff);             // 2B4E65ff
    public static readonly Color DefaultTimerBackgroundColor = new Color32(0x2B, 0x4E, 0x65, 0xff);        // 2B4E65ff
    public static readonly Color DefaultTimerTextColor = new Color32(0x0E, 0x93, 0x00, 0xff);              // 0E9300ff
    public static readonly Color DefaultTopBannerBackgroundColor = new Color32(0xF3, 0xFA, 0xFF, 0xff);    // F3FAFFFF
    /// <summary>
    /// An alpha of 0x00 makes this default fully transparent, as with DefaultProgressDisabledColor
    /// and DefaultBubbleOutlineColor below.
    /// </summary>
    public static readonly Color DefaultBarColor = new Color32(0x00, 0x00, 0x00, 0x00);                     // 00000000
    public static readonly Color DefaultBarFillColor = new Color32(0x00, 0x59, 0x93, 0xFF);                // 005993ff
    public static readonly Color DefaultProgressEnabledColor = new Color32(0x00, 0x9D, 0xDE, 0xFF);        // 009DDEff
    public static readonly Color DefaultProgressDisabledColor = new Color32(0x00, 0x00, 0x00, 0x00);       // 00000000
    public static readonly Color DefaultTextColor = new Color32(0xE6, 0xF5, 0xFF, 0xFF);                   // E6F5FFFF
    public static readonly Color DefaultCommodityInlineColor = new Color32(0xFF, 0xFF, 0xFF, 0xFF);        // FFFFFFFF
    /// <summary>
    /// Same RGB as DefaultProgressEnabledColor, but alpha 0x7A is 122 of 255, about 0.48 opacity
    /// after conversion.
    /// </summary>
    public static readonly Color DefaultCommunityBubbleTextColor = new Color32(0x00, 0x9D, 0xDE, 0x7a);     // 009DDE7A
    /// <summary>
    /// Same bytes as DefaultTextColor, so bubble subtext matches body text unless Metadata
    /// overrides one of them.
    /// </summary>
    public static readonly Color DefaultCommunityBubbleSubtextColor = new Color32(0xE6, 0xF5, 0xFF, 0xFF);  // E6F5FFFF
    public static readonly Color DefaultBubbleFillColor = new Color32(0x70, 0x58, 0x04, 0xFF);             // 705804FF
    public static readonly Color DefaultBubbleOutlineColor = new Color32(0xFF, 0xFF, 0xFF, 0x00);           // FFFFFF00

    public static readonly Color DefaultLeaderboardButtonStrokeColor = new Color32(0x29, 0x38, 0x4B, 0xFF); // 29384BFF
    /// <summary>
    /// From here through DefaultEventLobbyStrokeColor, every default has the bytes 7CD448FF, so
    /// these elements all share one color until Metadata gives them their own.
    /// </summary>
    public static readonly Color DefaultLeaderboardButtonPressedStrokeColor = new Color32(0x7C, 0xD4, 0x48, 0xFF); // 7CD448FF
    public static readonly Color DefaultButtonFillColor = new Color32(0x7C, 0xD4, 0x48, 0xFF);             // 7CD448FF
    public static readonly Color DefaultButtonTextColor = new Color32(0x7C, 0xD4, 0x48, 0xFF);             // 7CD448FF
    public static readonly Color DefaultLeaderboardButtonPressedFillColor = new Color32(0x7C, 0xD4, 0x48, 0xFF); // 7CD448FF
    public static readonly Color DefaultLeaderboardButtonPressedTextColor = new Color32(0x7C, 0xD4, 0x48, 0xFF); // 7CD448FF
    public static readonly Color DefaultBackgroundColor = new Color32(0x7C, 0xD4, 0x48, 0xFF);            // 7CD448FF
    public static readonly Color DefaultCellBackgroundColor = new Color32(0x7C, 0xD4, 0x48, 0xFF);        // 7CD448FF
    public static readonly Color DefaultDividerColor = new Color32(0x7C, 0xD4, 0x48, 0xFF);               // 7CD448FF
    public static readonly Color DefaultCommunityDisabledTextColor = new Color32(0x7C, 0xD4, 0x48, 0xFF);  // 7CD448FF
    public static readonly Color DefaultRewardBlockColor = new Color32(0x7C, 0xD4, 0x48, 0xFF);            // 7CD448FF
    public static readonly Color DefaultRewardBlockTextColor = new Color32(0x7C, 0xD4, 0x48, 0xFF);        // 7CD448FF
    public static readonly Color DefaultSectionHeaderTextColor = new Color32(0x7C, 0xD4, 0x48, 0xFF);      // 7CD448FF
    public static readonly Color DefaultEventLobbyFillColor = new Color32(0x7C, 0xD4, 0x48, 0xFF);        // 7CD448FF
    public static readonly Color DefaultEventLobbyStrokeColor = new Color32(0x7C, 0xD4, 0x48, 0xFF);      // 7CD448FF

    /// <summary>
    /// Holds hex color strings keyed by color name. SetEventColors reads only the exact keys it
    /// names, case-sensitively under the default string comparer, and ignores every other entry.
    /// The dictionary is public and mutable, and later edits take effect only when SetEventColors
    /// is called again.
    /// </summary>
    public Dictionary<string, string> Metadata = new Dictionary<string, string>();

    // Colors
    Color _headerTextColor;
    Color _timerBackgroundColor;
    Color _timerTextColor;
    Color _topBannerBackgroundColor;
    Color _barColor;
    Color _barFillColor;
    Color _progressEnabledColor;
    Color _progressDisabledColor;
    Color _textColor;
    Color _commodityInlineColor;
    Color _communityBubbleTextColor;
    Color _communityBubbleSubtextColor;
    Color _bubbleFillColor;
    Color _bubbleOutlineColor;
    Color _leaderboardButtonStrokeColor;
    Color _leaderboardButtonPressedStrokeColor;
    Color _buttonFillColor;
    Color _buttonTextColor;
    Color _leaderboardButtonPressedFillColor;
    Color _leaderboardButtonPressedTextColor;
    Color _backgroundColor;
    Color _cellBackgroundColor;
    Color _dividerColor;
    Color _communityDisabledTextColor;
    Color _rewardBlockColor;
    Color _rewardBlockTextColor;
    Color _sectionHeaderTextColor;
    Color _eventLobbyFillColor;
    Color _eventLobbyStrokeColor;

    /// <summary>
    /// Each property returns a copy of its backing field, because Color is a struct. None has a
    /// setter, so callers cannot change the theme except through the two Set methods.
    /// </summary>
    public Color HeaderTextColor
    {
        get {return _headerTextColor;}
    }
    public Color TimerBackgroundColor
    {
        get {return _timerBackgroundColor;}
    }
    public Color TimerTextColor
    {
        get {return _timerTextColor;}
    }
    public Color TopBannerBackgroundColor
    {
        get {return _topBannerBackgroundColor;}
    }
    public Color BarColor
    {
        get {return _barColor;}
    }
    public Color BarFillColor
    {
        get {return _barFillColor;}
    }
    public Color ProgressEnabledColor
    {
        get {return _progressEnabledColor;}
    }
    public Color ProgressDisabledColor
    {
        get {return _progressDisabledColor;}
    }
    public Color TextColor
    {
        get {return _textColor;}
    }
    public Color CommodityInlineColor
    {
        get {return _commodityInlineColor;}
    }
    public Color CommunityBubbleTextColor
    {
        get { return _communityBubbleTextColor; }
    }
    /// <summary>
    /// Overridden from the Metadata key CommunityBubbleSubTextColor, whose capital T differs from
    /// this property's name.
    /// </summary>
    public Color CommunityBubbleSubtextColor
    {
        get { return _communityBubbleSubtextColor; }
    }
    public Color BubbleFillColor
    {
        get { return _bubbleFillColor; }
    }
    public Color BubbleOutlineColor
    {
        get { return _bubbleOutlineColor; }
    }
    public Color LeaderboardButtonStrokeColor
    {
        get {return _leaderboardButtonStrokeColor;}
    }
    /// <summary>
    /// Overridden from the key LeaderboardButtonPressStrokeColor, not PressedStrokeColor; the
    /// pressed fill and text colors follow the same Press naming.
    /// </summary>
    public Color LeaderboardButtonPressedStrokeColor
    {
        get {return _leaderboardButtonPressedStrokeColor;}
    }
    public Color ButtonFillColor
    {
        get {return _buttonFillColor;}
    }
    public Color ButtonTextColor
    {
        get {return _buttonTextColor;}
    }
    public Color LeaderboardButtonPressedFillColor
    {
        get {return _leaderboardButtonPressedFillColor;}
    }
    public Color LeaderboardButtonPressedTextColor
    {
        get {return _leaderboardButtonPressedTextColor;}
    }
    public Color BackgroundColor
    {
        get {return _backgroundColor;}
    }
    public Color CellBackgroundColor
    {
        get {return _cellBackgroundColor;}
    }
    public Color DividerColor
    {
        get {return _dividerColor;}
    }
    public Color CommunityDisabledTextColor
    {
        get {return _communityDisabledTextColor;}
    }
    public Color RewardBlockColor
    {
        get {return _rewardBlockColor;}
    }
    public Color RewardBlockTextColor
    {
        get {return _rewardBlockTextColor;}
    }
    public Color SectionHeaderTextColor
    {
        get {return _sectionHeaderTextColor;}
    }
    public Color EventLobbyFillColor
    {
        get { return _eventLobbyFillColor; }
    }
    public Color EventLobbyStrokeColor
    {
        get { return _eventLobbyStrokeColor; }
    }

    /// <summary>
    /// Overwrites every instance color, including any that SetEventColors has already set, so
    /// calling this afterwards discards the event's theme.
    /// </summary>
    public void SetDefaultColors()
    {
        _headerTextColor = DefaultHeaderTextColor;
        _timerBackgroundColor = DefaultTimerBackgroundColor;
        _timerTextColor = DefaultTimerTextColor;
        _topBannerBackgroundColor = DefaultTopBannerBackgroundColor;
        _barColor = DefaultBarColor;
        _barFillColor = DefaultBarFillColor;
        _progressEnabledColor = DefaultProgressEnabledColor;
        _progressDisabledColor = DefaultProgressDisabledColor;
        _textColor = DefaultTextColor;
        _commodityInlineColor = DefaultCommodityInlineColor;
        _communityBubbleTextColor = DefaultCommunityBubbleTextColor;
        _communityBubbleSubtextColor = DefaultCommunityBubbleSubtextColor;
        _bubbleFillColor = DefaultBubbleFillColor;
        _bubbleOutlineColor = DefaultBubbleOutlineColor;
        _leaderboardButtonStrokeColor = DefaultLeaderboardButtonStrokeColor;
        _leaderboardButtonPressedStrokeColor = DefaultLeaderboardButtonPressedStrokeColor;
        _buttonFillColor = DefaultButtonFillColor;
        _buttonTextColor = DefaultButtonTextColor;
        _leaderboardButtonPressedFillColor = DefaultLeaderboardButtonPressedFillColor;
        _leaderboardButtonPressedTextColor = DefaultLeaderboardButtonPressedTextColor;
        _backgroundColor = DefaultBackgroundColor;
        _cellBackgroundColor = DefaultCellBackgroundColor;
        _dividerColor = DefaultDividerColor;
        _communityDisabledTextColor = DefaultCommunityDisabledTextColor;
        _rewardBlockColor = DefaultRewardBlockColor;
        _rewardBlockTextColor = DefaultRewardBlockTextColor;
        _sectionHeaderTextColor = DefaultSectionHeaderTextColor;
        _eventLobbyFillColor = DefaultEventLobbyFillColor;
        _eventLobbyStrokeColor = DefaultEventLobbyStrokeColor;
    }

    /// <summary>
    /// Each block looks up one key, converts its value from #AARRGGBB to #RRGGBBAA, and parses it
    /// straight into the backing field. A missing key leaves that field as it was, which is how
    /// defaults survive when SetDefaultColors ran first.
    /// </summary>
    public void SetEventColors()
    {
        string colorStr;

        // colorStr is reused by every lookup. TryGetValue sets it to null on a miss, but it is
        // read only inside the block of a key that was found.
        if (Metadata.TryGetValue("HeaderTextColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            // Unity's HTML color parser reads an 8-digit string as RRGGBBAA, which is why the
            // alpha byte is moved to the end on the line above.
            ColorUtility.TryParseHtmlString(colorStr, out _headerTextColor);
        }
        if (Metadata.TryGetValue("TimerBackgroundColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _timerBackgroundColor);
        }
        if (Metadata.TryGetValue("TimerTextColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _timerTextColor);
        }
        if (Metadata.TryGetValue("TopBannerBackgroundColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _topBannerBackgroundColor);
        }
        if (Metadata.TryGetValue("BarColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _barColor);
        }
        if (Metadata.TryGetValue("BarFillColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _barFillColor);
        }
        if (Metadata.TryGetValue("ProgressEnabledColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _progressEnabledColor);
        }
        if (Metadata.TryGetValue("ProgressDisabledColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _progressDisabledColor);
        }
        if (Metadata.TryGetValue("TextColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _textColor);
        }
        if (Metadata.TryGetValue("CommodityInlineColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _commodityInlineColor);
        }
        if (Metadata.TryGetValue("CommunityBubbleTextColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _communityBubbleTextColor);
        }
        // The key is spelled with a capital T in SubText, unlike the field and property names, so
        // Metadata must use this exact spelling.
        if (Metadata.TryGetValue("CommunityBubbleSubTextColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _communityBubbleSubtextColor);
        }
        if (Metadata.TryGetValue("BubbleFillColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _bubbleFillColor);
        }
        if (Metadata.TryGetValue("BubbleOutlineColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _bubbleOutlineColor);
        }
        if (Metadata.TryGetValue("LeaderboardButtonStrokeColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _leaderboardButtonStrokeColor);
        }
        // The key uses Press rather than Pressed, so a Metadata entry named after the property
        // would not match.
        if (Metadata.TryGetValue("LeaderboardButtonPressStrokeColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _leaderboardButtonPressedStrokeColor);
        }
        if (Metadata.TryGetValue("ButtonFillColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _buttonFillColor);
        }
        if (Metadata.TryGetValue("ButtonTextColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _buttonTextColor);
        }
        // The key again uses Press while the field uses Pressed.
        if (Metadata.TryGetValue("LeaderboardButtonPressFillColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _leaderboardButtonPressedFillColor);
        }
        // Same Press spelling as the two keys above.
        if (Metadata.TryGetValue("LeaderboardButtonPressTextColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _leaderboardButtonPressedTextColor);
        }
        if (Metadata.TryGetValue("BackgroundColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _backgroundColor);
        }
        if (Metadata.TryGetValue("CellBackgroundColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _cellBackgroundColor);
        }
        if (Metadata.TryGetValue("DividerColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _dividerColor);
        }
        if (Metadata.TryGetValue("CommunityDisabledTextColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _communityDisabledTextColor);
        }
        if (Metadata.TryGetValue("RewardBlockColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _rewardBlockColor);
        }
        if (Metadata.TryGetValue("RewardBlockTextColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _rewardBlockTextColor);
        }
        if (Metadata.TryGetValue("SectionHeaderTextColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _sectionHeaderTextColor);
        }
        if (Metadata.TryGetValue("EventLobbyFillColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _eventLobbyFillColor);
        }
        if (Metadata.TryGetValue("EventLobbyStrokeColor", out colorStr))
        {
            colorStr = SwapArgbToRgba(colorStr);
            ColorUtility.TryParseHtmlString(colorStr, out _eventLobbyStrokeColor);
        }
    }

    /// <summary>
    /// Treats a string longer than 8 characters as a one-character prefix followed by AARRGGBB, and
    /// moves the two alpha digits to the end. For example, #802B4E65 (9 chars) gives t = 80 and
    /// rest 2B4E65, so the result is #2B4E6580. Strings of 8 characters or fewer, such as #2B4E65,
    /// are returned unchanged, and the parser then treats them as opaque. A null s throws
    /// NullReferenceException at s.Length.
    /// </summary>
    string SwapArgbToRgba(string s)
    {
        if (s.Length > 8)
        {
            string t = s.Substring(1, 2);
            s = s.Substring(3);
            // Index 0 was dropped by Substring(3), so whatever prefix character the input had, the
            // output always starts with #.
            s = "#" + s + t;
        }
        return s;
    }
}
