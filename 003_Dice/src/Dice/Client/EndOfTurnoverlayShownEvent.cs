/*
 * Domain event payload for a shown end-of-turn overlay: the chosen action and a count of turns
 * waiting on the player. It also holds a fixed table of analytics names for each action.
 */
using System.Collections.Generic;
using TorneVik.Common;

namespace Dice.Client
{
    public class EndOfTurnoverlayShownEvent : IDomainEvent
    {
        public enum EndOfTurnAction
        {
            /// <summary>
            /// Unknown is the zero value, so an event whose Action is never set reports Unknown.
            /// </summary>
            Unknown,
            SmartMatch,
            AidInbox,
            BuddyList,
            Rematch,
            PlayPvpTurn,
            PlaySinglePlayerTurn,
            PlayTournamentTurn,
            Challenge,
            EnterTournament,
            StartSinglePlayer,
            Nudge,
            Store,
            NewGameMenu,
        }

        /// <summary>
        /// Maps every action value to a lowercase snake_case name. A new enum member needs an entry
        /// here too, or looking it up with the indexer throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<EndOfTurnAction, string> ActionAnalyticsNames = new Dictionary<EndOfTurnAction, string> 
        { 
            { EndOfTurnAction.SmartMatch, "smart_match" },
            { EndOfTurnAction.AidInbox, "aid_inbox" },
            { EndOfTurnAction.BuddyList, "buddy_list" },
            { EndOfTurnAction.Challenge, "challenge" },
            { EndOfTurnAction.EnterTournament, "enter_tournament" },
            { EndOfTurnAction.NewGameMenu, "new_game_menu" },
            { EndOfTurnAction.Nudge, "nudge" },
            { EndOfTurnAction.PlayPvpTurn, "play_pvp_turn" },
            { EndOfTurnAction.PlaySinglePlayerTurn, "play_single_player_turn" },
            { EndOfTurnAction.PlayTournamentTurn, "play_tournament_turn" },
            { EndOfTurnAction.Rematch, "rematch" },
            { EndOfTurnAction.StartSinglePlayer, "start_single_player" },
            { EndOfTurnAction.Store, "store" },
            { EndOfTurnAction.Unknown, "unknown" }
        };

        public EndOfTurnAction Action { get; set; }
        public int NumTurnsWaitingOnMe { get; set; }
    }
}
