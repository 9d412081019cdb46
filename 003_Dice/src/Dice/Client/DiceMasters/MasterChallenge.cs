/*
 * Wraps a MasterChallengeModel fixed at construction; callers set where it sits: its position in
 * its tier, the tier's index and model, and the tower.
 */
using TorneVik.Dice.Common;
using TorneVik.Common;

namespace Dice.Client.DiceMasters
{
    public class MasterChallenge
    {
        MasterChallengeModel _dto;
        public MasterChallenge(MasterChallengeModel dto)
        {
            _dto = dto;
        }
        public MasterChallengeModel Dto { get { return _dto;} }
        
		public int IndexInTier { get; set; }
        public int TierIndex { get; set; }
		public TierModel TierModel { get; set; }
		public TowerInfoModel Tower { get; set; }
    }
}
