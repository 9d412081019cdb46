/*
 * Bundles a game, its tower status and a global bonus-roll count.
 */
namespace TorneVik.Dice.Common
{
    [ProtoBuf.ProtoContract]
    public class GameStateModel
    {
        [ProtoBuf.ProtoMember(1)]
        public GameModel Game { get; set; }

        [ProtoBuf.ProtoMember(2)]
        public TowerStatusModel TowerStatus { get; set; }

        [ProtoBuf.ProtoMember(3)]
        public int GlobalBonusRollCount { get; set; }
    }
}
