/*
 * Catalogue of known failures, grouped into nested static classes by area. Each entry pairs a code
 * with a default message and leaves StatusCode at its default value of 0.
 */
namespace TorneVik.Common
{
    /// <summary>
    /// The errors the client recognises by ErrorCode. Codes are grouped by area in blocks of 100;
    /// each property returns a fresh Error so a caller may change its Message freely.
    /// </summary>
    public static class Errors
    {
        /// <summary>
        /// Codes 100 and 101, which belong to no single area.
        /// </summary>
        public static class General
        {
            /// <summary>
            /// Each read builds a new Error, and Error does not override Equals or ==, so two reads
            /// are never equal; match on ErrorCode instead.
            /// </summary>
            public static Error EntityNotFound => new Error(100, "Entity not found");
            public static Error UserCancelledOperation => new Error(101, "User cancelled the operation");
        }

        /// <summary>
        /// Account errors, codes 200 to 204.
        /// </summary>
        public static class Users
        {
            public static Error InvalidEmailAddress => new Error(200, "Invalid email address");
            public static Error EmailInUse => new Error(201, "Email address is already in use");
            public static Error InvalidUsername => new Error(202, "Invalid user name");
            public static Error UsernameInUse => new Error(203, "User name is already in use");
            public static Error InvalidGameCenterIdentity => new Error(204, "Invalid Game Center identity");
        }

        /// <summary>
        /// Login and single sign-on errors, codes 300 and 301.
        /// </summary>
        public static class Sessions
        {
            public static Error InvalidLogin => new Error(300, "Invalid login");
            public static Error SsoTokenInvalid => new Error(301, "Single sign-on token is invalid");
        }

        /// <summary>
        /// Game errors, codes 400 to 403.
        /// </summary>
        public static class Games
        {
            public static Error DoesntHaveGame => new Error(400, "User does not have this game");
            public static Error CannotPlaySelf => new Error(401, "Cannot play against yourself");
            public static Error OpponentNameNotFound => new Error(402, "Opponent name not found");
            public static Error UserHasBlockedYou => new Error(403, "User has blocked you");
        }

        /// <summary>
        /// Turn errors, codes 500 and 501.
        /// </summary>
        public static class Turns
        {
            public static Error GameNotPlayable => new Error(500, "Game is not playable");
            public static Error GameExpired => new Error(501, "Game has expired");
        }

        /// <summary>
        /// Economy error, code 600.
        /// </summary>
        public static class Economy
        {
            public static Error InsufficientFunds => new Error(600, "Insufficient funds");
        }

        /// <summary>
        /// Tournament error, code 700.
        /// </summary>
        public static class Tournaments
        {
            public static Error TournamentGameNotPlayable => new Error(700, "Tournament game is not playable");
        }

        /// <summary>
        /// Codes 800 and 801 are plain Error instances, not FacebookError, so no FacebookErrorCode
        /// travels with them.
        /// </summary>
        public static class Facebook
        {
            public static Error DoesNotHaveAccessToken => new Error(800, "No Facebook access token");
            public static Error InvalidAccessToken => new Error(801, "Invalid Facebook access token");
        }

        /// <summary>
        /// Errors for expired challenges and towers, codes 900 and 901.
        /// </summary>
        public static class MasterShowdown
        {
            public static Error ChallengeExpired => new Error(900, "Challenge has expired");
            public static Error TowerExpired => new Error(901, "Tower has expired");
        }
    }
}
