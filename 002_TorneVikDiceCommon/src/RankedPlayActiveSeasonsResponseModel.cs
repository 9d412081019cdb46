/*
 * Response payload linked to the generic Response<> type; it carries an array of
 * RankedPlaySeasonModel entries under tag 1.
 */
using ProtoBuf;
using TorneVik.Common;
using TorneVik.Dice.Common;

namespace TorneVik.Dice.Common {
    [ProtoContract]
    [ProtobufGenericType(typeof(TorneVik.Common.Response<>))]
    public class RankedPlayActiveSeasonsResponseModel {
        [ProtoMember(1)]
        public TorneVik.Dice.Common.RankedPlaySeasonModel[] ActiveSeasons {
            get;
            set;
        }
    }
}
