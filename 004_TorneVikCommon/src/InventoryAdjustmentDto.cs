/*
 * Protocol Buffers wrapper for a list of line-item adjustments, used by store listings as both
 * debit and credit.
 */
namespace TorneVik.Common {
    using System.Collections.Generic;

    using JetBrains.Annotations;

    using ProtoBuf;

    [PublicAPI]
    [ProtoContract]
    public class InventoryAdjustmentDto {
        [ProtoMember(1)]
        public List<LineItemAdjustmentDto> Adjustments { get; set; }
    }
}
