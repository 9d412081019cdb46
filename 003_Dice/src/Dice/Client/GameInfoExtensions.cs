/*
 * Extension methods that work out who the opponent is in a game and fill display fields from that
 * player. Opponent lookup compares each player's id with the logged-in user's id. Presence is
 * returned only when the "presence" feature flag is on. For a phantom opponent of Facebook type,
 * the player name is replaced with a cached Facebook name when one exists.
 */
using System;
using TorneVik.Common;
using TorneVik.Dice.Common;
using Dice.Client.Modules.Localization;
using TorneVik.Common.Presence;
using TorneVik.Client.Services;

namespace Dice.Client
{
    /// <summary>
    /// Extensions on <see cref="GameInfoDto"/> to support related classes to do common tasks that
    /// either need to be done in multiple places, or don't need to know the implementation details.
    /// </summary>
    public static class GameInfoExtensions
    {
        public static bool IsLocalGame(this GameInfoDto gameInfo)
        {
            // A game counts as local only when its id starts with a hyphen; a null id is never
            // local.
            return gameInfo.GameId != null && gameInfo.GameId.StartsWith("-", StringComparison.InvariantCulture);
        }

        public static void Populate(this GameInfoDto dto)
        {
            // Fields are copied only when an opponent is found, so a game with no opponent keeps
            // its existing opponent fields.
            var player = GetOpponentPlayerInfo(dto);
            if (player != null)
            {
                dto.OpponentName = player.Name;
                dto.OpponentDisplayName = player.DisplayName;
                dto.OpponentPictureUrlSmall = player.PictureUrlSmall;
                dto.OpponentPictureUrlMedium = player.PictureUrlMedium;
                dto.OpponentUserId = player.UserId;
            }
        }

        public static void FetchClientFields(this GameInfoDto dto)
        {
            // Only phantom games whose phantom user type is Facebook continue; every other game
            // returns unchanged.
            if (!dto.IsPhantom || !dto.PhantomUserType.HasValue || dto.PhantomUserType.Value != PhantomUserType.Facebook) return;
            var name = CommonServiceFactory.GetService<FacebookManager>().GetCachedNameForFacebookId(dto.PhantomUserId);
            // An empty or missing cached name leaves both names as they were.
            if (!string.IsNullOrEmpty(name))
            {
                dto.OpponentName = name;
                dto.Player2.Name = name;
            }
        }

        public static PlayerInfoDto GetOpponentPlayerInfo(this GameInfoDto dto)
        {
            // When Player1 is null or is the logged-in user, Player2 is returned, and Player2 may
            // itself be null; otherwise Player1 is returned.
            return dto.Player1 == null || dto.Player1.UserId == Singleton<UserService>.Instance.User.Id ? dto.Player2 : dto.Player1;
        }

        public static PresenceDto GetOpponentPresence(this GameInfoDto dto)
        {
            return !Singleton<FeatureService>.Instance.HasFeature("presence") || GetOpponentPlayerInfo(dto) == null ? null : GetOpponentPlayerInfo(dto).Presence;
        }

        public static string GetOpponentPresenceString(this GameInfoDto dto)
        {
            // Unlike GetOpponentPresence, this also checks AppConfig.IsPresenceEnabled and returns
            // an empty string instead of null.
            return !Singleton<FeatureService>.Instance.HasFeature("presence") || GetOpponentPlayerInfo(dto) == null || !AppConfig.IsPresenceEnabled
                ? string.Empty
                : GetOpponentPlayerInfo(dto).GetPresenceString();
        }

        public static void FetchClientFields(this GameDto dto)
        {
            // Same phantom Facebook check as the GameInfoDto overload, but only Player2.Name is
            // changed here.
            if (!dto.IsPhantom || !dto.PhantomUserType.HasValue || dto.PhantomUserType.Value != PhantomUserType.Facebook) return;
            var name = CommonServiceFactory.GetService<FacebookManager>().GetCachedNameForFacebookId(dto.PhantomUserId);
            if (!string.IsNullOrEmpty(name))
            {
                dto.Player2.Name = name;
            }
        }
    }
}
