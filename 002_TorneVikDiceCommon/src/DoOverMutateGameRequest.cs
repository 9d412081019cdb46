/*
 * Game mutation request for a do-over that adds the number of bonus rolls spent.
 */
namespace TorneVik.Dice.Common
{
    using System;
    using ProtoBuf;

    [ProtoContract]
    public class DoOverMutateGameRequest : MutateGameRequest
    {
        public DoOverMutateGameRequest() : base() { }

        [ProtoMember(101)]
        public Int32 BonusRollsSpent { get; set; }
    }
}
