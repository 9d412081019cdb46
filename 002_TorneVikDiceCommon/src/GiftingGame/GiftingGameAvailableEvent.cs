/*
 * Domain event, marked as server event data, that announces a gifting game is available for a
 * commodity key.
 */
namespace TorneVik.Dice.Common.GiftingGame
{
    using System;

    using ProtoBuf;
    using TorneVik.Common;

    [ProtoContract]
    [ServerEventData]
    public class GiftingGameAvailableEvent : IDomainEvent
    {
        public GiftingGameAvailableEvent() { }

        [ProtoMember(1)]
        public String CommodityKey { get; set; }
    }
}
