/*
 * Static converters that turn several user and game records into PlayerDto objects, copying names,
 * user ids, picture URLs and, where the source has them, level and equipped vanity items. Each
 * call builds a new PlayerDto and leaves any field it does not set at its default.
 */
using TorneVik.Common;
using TorneVik.Dice.Common;

public static class DataTransferObjectShims
{
    /// <summary>
    /// Level and EquippedVanityItems are not set here, so they keep their PlayerDto defaults.
    /// </summary>
    public static PlayerDto UserInfoToPlayerDto(UserInfo userInfo)
    {
        var player = new PlayerDto();
        player.Name = userInfo.Name;
        player.DisplayName = userInfo.DisplayName;
        player.UserId = userInfo.UserId;
        // A missing UserPicture gives null for all three picture URLs instead of throwing.
        player.PictureUrlSmall  = (userInfo.UserPicture != null) ? userInfo.UserPicture.Small : null;
        player.PictureUrlMedium = (userInfo.UserPicture != null) ? userInfo.UserPicture.Medium : null;
        player.PictureUrlLarge  = (userInfo.UserPicture != null) ? userInfo.UserPicture.Large : null;

        return player;
    }
    /// <summary>
    /// gameData.Player1 must be non-null, because its UserId is read to work out which player is
    /// the opponent.
    /// </summary>
    public static PlayerDto GameInfoOpponentToPlayerDto(GameInfoDto gameData)
    {
        var player = new PlayerDto();
        player.DisplayName = gameData.OpponentDisplayName;
        player.PictureUrlSmall = gameData.OpponentPictureUrlSmall;
        player.PictureUrlMedium = gameData.OpponentPictureUrlMedium;
        player.PictureUrlLarge = gameData.OpponentPictureUrlMedium;
        player.UserId = gameData.OpponentUserId;
        player.Name = gameData.OpponentName;
        // Player2's data is used when the opponent id differs from Player1's id; otherwise
        // Player1's is used. For example, with OpponentUserId 7 and Player1.UserId 3, Level comes
        // from Player2.
        player.Level = (gameData.OpponentUserId != gameData.Player1.UserId) ? gameData.Player2.Level : gameData.Player1.Level;
        player.EquippedVanityItems = (gameData.OpponentUserId != gameData.Player1.UserId) ? gameData.Player2.EquippedVanityItems : gameData.Player1.EquippedVanityItems;
        return player;
    }
    public static PlayerDto DeviceUserInfoToPlayerDto(DeviceUserDto deviceUser)
    {
        var player = new PlayerDto();
        player.Name = deviceUser.Name;
        player.DisplayName = deviceUser.DisplayName;
        player.UserId = deviceUser.Id;
        player.PictureUrlSmall =  (deviceUser.UserPicture != null) ? deviceUser.UserPicture.Small : null;
        player.PictureUrlMedium = (deviceUser.UserPicture != null) ? deviceUser.UserPicture.Medium : null;
        player.PictureUrlLarge = (deviceUser.UserPicture != null) ? deviceUser.UserPicture.Large : null;

        return player;
    }
    public static PlayerDto SuggestedUserToPlayerDto(SuggestedUser suggestedUser)
    {
        var player = new PlayerDto();
        player.Name = suggestedUser.Name;
        player.DisplayName = suggestedUser.DisplayName;
        player.UserId = suggestedUser.Id;
        player.PictureUrlSmall = suggestedUser.PictureSmall;
        player.PictureUrlMedium = suggestedUser.PictureMedium;
        player.PictureUrlLarge = suggestedUser.PictureMedium;
        // The source's StarLevel becomes the player Level.
        player.Level = suggestedUser.StarLevel;
        player.EquippedVanityItems = suggestedUser.EquippedVanityItems;
        return player;
    }
}
