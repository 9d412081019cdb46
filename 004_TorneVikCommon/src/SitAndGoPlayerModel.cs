using System;
using ProtoBuf;

namespace TorneVik.Common
{
    /// <summary>
    /// One entry of a user into a sit-and-go room of a tier.
    /// </summary>
    [ProtoContract]
    public class SitAndGoPlayerModel
    {
        [ProtoMember(1)] public int UserId { get; set; }
        [ProtoMember(2)] public string RoomId { get; set; }
        [ProtoMember(3)] public SitAndGoTierMetadataModel SitAndGoTier { get; set; }
        [ProtoMember(4)] public SitAndGoStatus Status { get; set; }
        [ProtoMember(5)] public DateTime EntryDate { get; set; }
        [ProtoMember(6)] public long Score { get; set; }
        [ProtoMember(7)] public int Rank { get; set; }
        [ProtoMember(8)] public int NumEntries { get; set; }
    }
}
