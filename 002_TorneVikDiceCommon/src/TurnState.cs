/*
 * Tracks the dice rolls of one player's turn and checks each reported roll against a
 * caller-supplied sequence of die values. TryUpdate asks GetCurrentDice for the expected dice,
 * which GetUnusedDice supplies by skipping values earlier rolls consumed, and appends the roll
 * only on an exact match, allowing at most three rolls. Rolls has no ProtoMember tag, so only
 * GameId and PlayerId are serialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;

namespace TorneVik.Dice.Common
{
    [ProtoContract]
	public class TurnState
	{
		private static readonly Roll[][] EmptyRolls = new Roll[0][];
        private const int DicePerRoll = 5;
        public const int MaxRolls = 3;
        /// <summary>
        /// Only Kept = false matters here; no die is kept, so the first roll draws all five values
        /// from the sequence.
        /// </summary>
        private static readonly Roll[] FirstRoll = Enumerable.Repeat(new Roll { Die = 1, Kept = false }, DicePerRoll).ToArray();

        [ProtoMember(1)]
        public string GameId { get; set; }

        [ProtoMember(2)]
        public int PlayerId { get; set; }

		public TurnState()
		{
			Rolls = EmptyRolls;
		}

		public Roll[][] Rolls { get; set; }

		public bool IsValid
		{
			get
			{
				if (Rolls == null || Rolls.Length > MaxRolls)
					return false;

				if (String.IsNullOrEmpty(GameId) || PlayerId < 0)
					return false;

				return Rolls.All(roll => roll.Length == DicePerRoll && roll.All(r => 1 <= r.Die && r.Die <= 6));
			}
		}

		private IEnumerable<int> GetUnusedDice(IEnumerable<int> dice)
		{
			// Example: two rolls, the first keeping 2 dice, give used = 2 and offset = 10 - 2 = 8,
			// since roll one drew 5 values and roll two drew 3.
			var used = Rolls.Reverse().Skip(1).Select(roll => roll.Count(d => d.Kept)).Sum();
			var offset = (Rolls.Length*DicePerRoll) - used;
			return dice.Skip(offset);
		}

		public IEnumerable<int> GetCurrentDice(IEnumerable<int> dice)
		{
			var lastRoll = Rolls.Length == 0 ? FirstRoll : Rolls.Last();
			using (var unused = GetUnusedDice(dice).GetEnumerator())
			{
				// Kept dice stay in their slot, each other slot takes the next unused value, and
				// slots are dropped when the sequence runs out.
				foreach (var roll in lastRoll)
				{
					if (roll.Kept)
					{
						yield return roll.Die;
					}
					else if (unused.MoveNext())
					{
						yield return unused.Current;
					}
				}
			}
		}

		public bool TryUpdate(IEnumerable<int> dice, Roll[] newRoll)
		{
			if (dice == null)
				throw new ArgumentNullException("dice");
			if (newRoll == null)
				throw new ArgumentNullException("newRoll");

			if (Rolls != null && Rolls.Length >= MaxRolls)
			{
				var error = String.Format("Rolls.Length must be less than {0} to perform another update.", MaxRolls);
				throw new InvalidOperationException(error);
			}

			var currentRoll = GetCurrentDice(dice);
			// On a mismatch Rolls stays unchanged; the new roll's Kept flags decide which dice
			// carry into the next roll.
			if (!currentRoll.SequenceEqual(newRoll.Select(r => r.Die)))
			{
				return false;
			}

			Rolls = Rolls.Concat(new[] { newRoll }).ToArray();
            return true;
        }
    }
}
