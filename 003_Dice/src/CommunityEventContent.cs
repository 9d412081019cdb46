/*
 * Pairs a community event's sprites, keyed by string, with its color theme, creating both empty in
 * the constructor.
 */
using System.Collections.Generic;
using UnityEngine;
using TorneVik.Dice.Common;

public class CommunityEventContent
{
    public CommunityEventContent()
    {
        Content = new Dictionary<string, Sprite>();
        EventColors = new CommunityEventColors();
    }

    public Dictionary<string, Sprite> Content
    {
        get; set;
    }

    public CommunityEventColors EventColors
    {
        get; set;
    }
}
