/*
 * Builds PlayerDto values from the two user-info types and gives the presence sprite string for a
 * player. The two factory methods copy the same fields, and a missing picture leaves all three
 * picture URLs null. The presence string is empty unless the "presence" feature is enabled and the
 * player has presence data.
 */
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public static class PlayerDtoExtensions
{
    public static PlayerDto FromDiceUserInfo(DiceUserInfo user)
    {
        var playerDto = new PlayerDto();
        playerDto.UserId = user.UserId;
        playerDto.Name = user.Name;
        playerDto.DisplayName = user.DisplayName;
        // Without a UserPicture, each URL is set to null rather than read through it.
        playerDto.PictureUrlLarge = user.UserPicture != null ? user.UserPicture.Large : null;
        playerDto.PictureUrlMedium = user.UserPicture != null ? user.UserPicture.Medium : null;
        playerDto.PictureUrlSmall = user.UserPicture != null ? user.UserPicture.Small : null;
        playerDto.EquippedVanityItems = user.EquippedVanityItems;
        playerDto.Level = user.Level;
        playerDto.PlayerType = user.PlayerType;

        return playerDto;
    }
    
    public static PlayerDto FromUserInfo(UserInfo user)
    {
        var playerDto = new PlayerDto();
        playerDto.UserId = user.UserId;
        playerDto.Name = user.Name;
        playerDto.DisplayName = user.DisplayName;
        playerDto.PictureUrlLarge = user.UserPicture != null ? user.UserPicture.Large : null;
        playerDto.PictureUrlMedium = user.UserPicture != null ? user.UserPicture.Medium : null;
        playerDto.PictureUrlSmall = user.UserPicture != null ? user.UserPicture.Small : null;
        playerDto.EquippedVanityItems = user.EquippedVanityItems;
        playerDto.Level = user.Level;
        playerDto.PlayerType = user.PlayerType;

        return playerDto;
    }

    public static string GetPresenceString(this PlayerInfoDto dto)
    {
        // The feature check comes first, so presence data is read only when the feature is
        // enabled. A null Presence also yields the empty string.
        return Singleton<FeatureService>.Instance.HasFeature("presence") && dto.Presence != null ? 
            CommodityStringHelper.GetPresenceSprite(dto.Presence.Status) :
            string.Empty;
    }

    public static string GetPresenceString(this PlayerDto dto)
    {
        // Same rule as the PlayerInfoDto overload, applied to PlayerDto.
        return Singleton<FeatureService>.Instance.HasFeature("presence") && dto.Presence != null ? 
            CommodityStringHelper.GetPresenceSprite(dto.Presence.Status) :
            string.Empty;
    }
}
