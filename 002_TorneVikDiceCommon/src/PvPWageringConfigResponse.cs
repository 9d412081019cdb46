/*
 * Response payload that combines one lobby configuration with a list of tiers; its attribute links
 * it to the generic Response<> type from TorneVik.Common.
 */
using ProtoBuf;
using System.Collections.Generic;
using TorneVik.Common;
using TorneVik.Dice.Common;

namespace TorneVik.Dice.Common {
    [ProtoContract]
    [ProtobufGenericType(typeof(TorneVik.Common.Response<>))]
    public class PvPWageringConfigResponse {
        [ProtoMember(1)]
        public TorneVik.Dice.Common.PvPWageringConfigDto Configuration {
            get;
            set;
        }

        [ProtoMember(2)]
        public List<TorneVik.Dice.Common.PvPWageringTierDto> Tiers {
            get;
            set;
        }
    }
}
