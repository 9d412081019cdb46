using ProtoBuf;

namespace TorneVik.Common
{
    /// <summary>
    /// What the end of a game pays out: RewardAmount of CommodityKey, with WinningBonus and
    /// Multiplier applied once Threshold is reached.
    /// </summary>
    [ProtoContract]
    public class EndGameRewardContext
    {
        [ProtoMember(1)] public int Threshold { get; set; }
        [ProtoMember(2)] public int WinningBonus { get; set; }
        [ProtoMember(3)] public int Multiplier { get; set; }
        [ProtoMember(4)] public string CommodityKey { get; set; }
        [ProtoMember(5)] public int RewardAmount { get; set; }
        [ProtoMember(6)] public int EndGameReward { get; set; }
        [ProtoMember(7)] public InventoryAdjustmentDto Scratchers { get; set; }
        [ProtoMember(8)] public bool EndGameRewardEnabled { get; set; }
    }
}
