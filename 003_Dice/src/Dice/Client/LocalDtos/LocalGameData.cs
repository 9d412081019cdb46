/*
 * Defines protobuf-net contracts for client-side data: a game snapshot, a suggested-users cache, a
 * test DTO, user attributes split by type, and an XP count. Each ProtoMember number is the field's
 * wire tag. Changing a tag stops previously serialized data from mapping back to that field.
 */
using System;
using ProtoBuf;
using TorneVik.Dice.Common;
using TorneVik.Client.Services;
using TorneVik.Common;

namespace Dice.Client.LocalDtos {
	[ProtoContract]
	public class LocalGameData
	{
		/// <summary>
		/// Sets "-1" as the id and gives empty boards and fresh last-roll objects, so a new
		/// instance has no null members.
		/// </summary>
		public LocalGameData()
		{
			gameIdString = "-1";
			
			player1Gameboard = new int[0];
			player2Gameboard = new int[0];

			player1LastRoll = new LastRollDto();
			player2LastRoll = new LastRollDto();

			isGameOver = false;

			lastMove = string.Empty;

			player1Score = 0;
			player2Score = 0;
		}

		[ProtoMember(1)]
		public string gameIdString { get; set; }

		[ProtoMember(2)]
		public int[] player1Gameboard { get; set; }

		[ProtoMember(3)]
		public int[] player2Gameboard { get; set; }

		[ProtoMember(4)]
		public LastRollDto player1LastRoll { get; set; }

		[ProtoMember(5)]
		public LastRollDto player2LastRoll { get; set; }

		[ProtoMember(6)]
		public bool isGameOver { get; set; }

		[ProtoMember(7)]
		public string lastMove { get; set; }

		[ProtoMember(8)]
		public int player1Score { get; set; }

		[ProtoMember(9)]
		public int player2Score { get; set; }

		[ProtoMember(10)]
		public bool wasForfiet { get; set; }

		[ProtoMember(11)]
		public bool player1Forfiet { get; set; }

		/// <summary>
		/// Copies exactly 13 entries into a new array, so later changes to the caller's array do
		/// not show here. The source needs at least 13 elements; any extras are ignored.
		/// </summary>
		public void SetPlayer1Gameboard(int[] gameboard)
		{
			player1Gameboard = new int[13];
			for (int i = 0; i < 13; i++ )
			{
				player1Gameboard[i] = gameboard[i];
			}
		}

		/// <summary>
		/// Same 13-entry copy as for player 1.
		/// </summary>
		public void SetPlayer2Gameboard(int[] gameboard)
		{
			player2Gameboard = new int[13];
			for (int i = 0; i < 13; i++)
			{
				player2Gameboard[i] = gameboard[i];
			}
		}
	}
	


	[ProtoContract]
	public class SuggestedUsersCache{
        /// <summary>
        /// Stamps LastRefreshed with the approximate server time at creation.
        /// </summary>
        public SuggestedUsersCache()
        {
            SuggestedUsers = new System.Collections.Generic.List<SuggestedUser>();
            LastRefreshed = NetworkService.ApproximateServerTime;
            MatchOfTheDay = null;
        }

		[ProtoMember(1)]
		public DateTime LastRefreshed { get; set; }

		[ProtoMember(2)]
		public System.Collections.Generic.List<SuggestedUser>  SuggestedUsers { get; set; }

        [ProtoMember(3)]
        public SuggestedUser MatchOfTheDay { get; set; }
	}



	[ProtoContract]
	public class TestDto
	{
		[ProtoMember(1)]
		public string Name { get; set; }

		[ProtoMember(2)]
		public int Size { get; set; }


		/// <summary>
		/// Two instances are equal when Size matches and the Names are both null or equal by string
		/// comparison. Any non-TestDto argument gives false.
		/// </summary>
		public override bool Equals(object obj)
		{
			TestDto test = obj as TestDto;
			if (test != null)
			{
				if ((Name == null && test.Name == null || Name != null && Name.Equals(test.Name)) && Size == test.Size)
					return true;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		
	}
	
	
	[ProtoContract]
	public class UserAttributes
	{
		public UserAttributes()
        {}

        /// <summary>
        /// Sorts each value into the int, string or float dictionary by its runtime type. Null
        /// values and other types, such as long or double, are dropped. A null map leaves all three
        /// dictionaries null.
        /// </summary>
        public UserAttributes(System.Collections.Generic.Dictionary<string, object> attributes)
        {
            if(attributes != null)
            {
                IntAttributes = new System.Collections.Generic.Dictionary<string, int>();
                StringAttributes = new System.Collections.Generic.Dictionary<string, string>();
                FloatAttributes = new System.Collections.Generic.Dictionary<string, float>();

                foreach(var keyValuePair in attributes)
                {
                    if (keyValuePair.Key == null || keyValuePair.Value == null)
                        continue;

                    if(keyValuePair.Value is int)
                    {
                        IntAttributes[keyValuePair.Key] = (int)keyValuePair.Value;
                        continue;
                    }
                    if(keyValuePair.Value is string)
                    {
                        StringAttributes[keyValuePair.Key] = ((string)keyValuePair.Value);
                        continue;
                    }
                    if (keyValuePair.Value is float)
                    {
                        FloatAttributes[keyValuePair.Key] = ((float)keyValuePair.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new merged dictionary on each read, so changing it does not change the stored
        /// attributes. Ints are added first, then strings, then floats, so for a duplicate key the
        /// float wins over the string, and the string over the int.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> Attributes
        {
            get
            {
                System.Collections.Generic.Dictionary<string, object> result = new System.Collections.Generic.Dictionary<string,object>();
                if (IntAttributes != null)
                {
                    foreach(var kp in IntAttributes)
                    {
                        result[kp.Key] = kp.Value;
                    }
                }
                if (StringAttributes != null)
                {
                    foreach (var kp in StringAttributes)
                    {
                        result[kp.Key] = kp.Value;
                    }
                }
                if (FloatAttributes != null)
                {
                    foreach (var kp in FloatAttributes)
                    {
                        result[kp.Key] = kp.Value;
                    }
                }

                return result;
            }
        }

		/// <summary>
		/// Tags follow the numbers, not the declaration order: floats are 2 and strings are 3.
		/// </summary>
		[ProtoMember(1)]
		public System.Collections.Generic.Dictionary<string, int> IntAttributes { get; set; }

		[ProtoMember(2)]
		public System.Collections.Generic.Dictionary<string, float> FloatAttributes { get; set; }

        [ProtoMember(3)]
        public System.Collections.Generic.Dictionary<string, string> StringAttributes { get; set; }
	}
	
	[ProtoContract]
	public class XP
	{
		public XP()
		{}
		/// <summary>
		/// Sets only the count; LastFetched stays at its default.
		/// </summary>
		public XP(int xpCount)
		{
			this.XpCount = xpCount;
		}

		[ProtoMember(1)]
		public int XpCount { get; set; }

		[ProtoMember(2)]
		public DateTime LastFetched { get; set; }
	}
}
