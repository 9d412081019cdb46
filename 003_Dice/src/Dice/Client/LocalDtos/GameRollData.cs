/*
 * Protobuf record of one in-progress dice roll: game id, roll sequence, bonus-roll flag, player,
 * held dice, current values, held-counted flags and the number of dice used. The member numbers
 * fix the serialized layout, so changing any of them stops saved records from reading back into
 * the same fields.
 */
using ProtoBuf;
using TorneVik.Dice.Common;

namespace Dice.Client.LocalDtos
{
	[ProtoContract]
	public class GameRollData
	{
		[ProtoMember(1)]
		public string gameId
		{
			get;
			set;
		}

		[ProtoMember(2)]
		public int currentRollSequence
		{
			get;
			set;
		}

		[ProtoMember(3)]
		public bool didUseBonusRoll
		{
			get;
			set;
		}

		[ProtoMember(4)]
		public PlayerDto player
		{
			get;
			set;
		}

		[ProtoMember(5)]
		public int[] heldDice
		{
			get;
			set;
		}

		[ProtoMember(6)]
		public int[] currentValues
		{
			get;
			set;
		}

		[ProtoMember(7)]
		public bool[] heldCountedDice
		{
			get;
			set;
		}

		[ProtoMember(8)]
		public int numDieUsed
		{
			get;
			set;
		}

		/// <summary>
		/// Lets the serializer create an empty instance before it fills in the fields.
		/// </summary>
		public GameRollData()
		{
		}

		/// <summary>
		/// Arrays are stored by reference, so later changes the caller makes to them also show up
		/// here.
		/// </summary>
		public GameRollData(string _GameId, int _CurrentRollSequence, bool _DidUseBonusRoll, PlayerDto _Player, int[] _HeldDice, int[] _CurrentValues, bool[] _HeldCountedDice, int _NumDieUsed)
		{
			gameId = _GameId;
			currentRollSequence = _CurrentRollSequence;
			didUseBonusRoll = _DidUseBonusRoll;
			player = _Player;
			heldDice = _HeldDice;
			currentValues = _CurrentValues;
			heldCountedDice = _HeldCountedDice;
			numDieUsed = _NumDieUsed;
		}
	}
}
