/*
 * Request to play one turn of a dice game, serialized with protobuf. The jagged Rolls array has no
 * tag of its own and goes over the wire through RollsFlattened as one flat array of dice.
 */
namespace TorneVik.Dice.Common
{
	using System.Collections.Generic;

	using ProtoBuf;

	[ProtoContract]
	public class PlayTurnRequest : MutateGameRequest
	{
		[ProtoMember(1)]
		public int TurnNumber { get; set; }

		/// <summary>
		/// Each inner array is one roll, and the setter below rebuilds them five dice at a time.
		/// </summary>
		public Roll[][] Rolls { get; set; }

		[ProtoMember(2)]
		public Roll[] RollsFlattened
		{
			get
			{
				// The getter joins the inner arrays in order, so two rolls become ten dice.
				if (this.Rolls == null)
				{
					return null;
				}
				else
				{
					var result = new List<Roll>();
					foreach (var roll in this.Rolls)
					{
						foreach (var die in roll)
						{
							result.Add(die);
						}
					}

					return result.ToArray();
				}
			}

			set
			{
				// Input that is null, empty or not a multiple of five, such as seven dice, is
				// ignored and Rolls keeps its previous value; ten dice become two rolls of five.
				if (value != null && value.Length > 0 && value.Length % 5 == 0)
				{
					int rolls = value.Length / 5;
					this.Rolls = new Roll[rolls][];
					var index = 0;
					for (var i = 0; i < rolls; i++)
					{
						this.Rolls[i] = new Roll[5];
						for (var j = 0; j < 5; j++)
						{
							this.Rolls[i][j] = value[index++];
						}
					}
				}
			}
		}

		[ProtoMember(3)]
		public int CategoryId { get; set; }

		[ProtoMember(4)]
		public bool DisableRollValidation { get; set; }
	}
}
