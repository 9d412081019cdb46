/*
 * Holds three size-specific profile sprites, each null until assigned.
 */
using UnityEngine;

public class PlayerProfilePictures
{
    public Sprite SmallProfilePicture { get; set; }

    public Sprite MediumProfilePicture { get; set; }

    public Sprite LargeProfilePicture { get; set; }
}
