/*
 * Parses priority and rarity strings into ints; any string that fails to parse, null included,
 * yields 0.
 */
using System;

public class VanityDiceMetadata
{
    public VanityDiceMetadata(string priority, string rarity)
    {
        int prio = 0, rare = 0;
        Int32.TryParse(priority, out prio);
        Int32.TryParse(rarity, out rare);

        FeaturePriority = prio;
        Rarity = rare;
    }

    public int FeaturePriority
    {
        get;
        set;
    }

    public int Rarity
    {
        get;
        set;
    }
}
