/*
 * Protobuf record of a ranked game's costs and rewards: one ante commodity and quantity, plus
 * arrays for win rewards and a completed-game incentive, each made of CommodityAndQuantityModel.
 */
using ProtoBuf;
using TorneVik.Dice.Common;

namespace TorneVik.Dice.Common {
    [ProtoContract]
    public class RankedPlayAnteRewardData {
        [ProtoMember(1)]
        public TorneVik.Dice.Common.CommodityAndQuantityModel AnteCost {
            get;
            set;
        }

        [ProtoMember(2)]
        public TorneVik.Dice.Common.CommodityAndQuantityModel[] WinRewards {
            get;
            set;
        }

        [ProtoMember(3)]
        public TorneVik.Dice.Common.CommodityAndQuantityModel[] CompleteGameIncentive {
            get;
            set;
        }
    }
}
