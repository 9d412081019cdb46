/*
 * Builds a toast for a vanity item unlocked by an achievement, looking the item up by domain and
 * by the first reward's commodity key. When downloadable content has a manifest entry for the
 * item, its large thumbnail is loaded asynchronously and contentReady is called with this toast
 * once a non-null sprite arrives. Otherwise a bundled empty placeholder sprite is used for dice or
 * frames. Title, name and description are set only for the VanityDice and VanityFrames domains.
 */
using System;
using Dice.Client;
using Dice.Client.Modules.DownloadableContent;
using Dice.Client.Modules.Localization;
using UnityEngine;
using TorneVik.Common;

public class VanityItemUnlockedToast : Toast
{
    public VanityItemUnlockedToast(Achievement achievement, string vanityDomain, Action<Toast[]> contentReady)
        : base(ToastType.VanityItemUnlocked)
    {
        // Starts false, and only the missing-key branch below sets it true. A key whose item is
        // not found still leaves dismiss false.
        dismiss = false;
        string commodityKey = null;
        if (achievement != null &&
            achievement.AchievementRewards != null && achievement.AchievementRewards.Count > 0)
        {
            commodityKey = achievement.AchievementRewards[0].CommodityKey;
        }
        if (commodityKey != null)
        {
            var vanityItemManager = CommonServiceFactory.GetService<VanityItemManager>();
            var vanityItem = vanityItemManager.GetVanityItem(vanityDomain, commodityKey);
            if (vanityItem != null)
            {
                var contentItem = CommonServiceFactory.GetService<DownloadableContentManager>().GetContentManifestItem(vanityItem.CommodityKey);
                if (contentItem != null)
                {
                    // The callback may run after the constructor returns, so PrizeTexture is
                    // filled in later. A null texture leaves it unset, and contentReady is not
                    // called.
                    CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(contentItem.ThumbnailLargeUrl, (texture) =>
                    {
                        if (texture != null)
                        {
                            PrizeTexture = texture;
                            contentReady(new Toast[] { this });
                        }
                    });
                }
                else if (vanityDomain == "VanityDice") {
                    // The placeholder paths set PrizeTexture synchronously and never call
                    // contentReady.
                    Sprite tempImage = TextureManager.BuildSprite((Texture2D)Resources.Load ("vanity_dice_empty"), Vector4.zero);
                    if (tempImage != null) {
                        PrizeTexture = tempImage;
                    }
                } else if (vanityDomain == "VanityFrames") {
                    Sprite tempImage = TextureManager.BuildSprite((Texture2D)Resources.Load ("vanity_frame_empty"), Vector4.zero);
                    if (tempImage != null) {
                        PrizeTexture = tempImage;
                    }
                }
                
                if (vanityDomain == "VanityDice")
                {
                    Title = LocalizationManager.GetString("DiceUnlockedToastTitle", "Custom Dice Unlocked!",
					                                      "The toast title when custom dice are unlocked.");
                    Name = vanityItem.CommodityName;
                    Description = achievement.Description;
                }
                else if(vanityDomain == "VanityFrames")
                {
                    Title = LocalizationManager.GetString("FrameUnlockedToastTitle", "Frame Unlocked!",
					                                      "The toast title when a custom frame are unlocked.");
                    Name = vanityItem.CommodityName;
                    Description = achievement.Description;
                }
            }
        }
        else
        {
            dismiss = true;
        }
    }

    public bool dismiss { get; set; }
}
