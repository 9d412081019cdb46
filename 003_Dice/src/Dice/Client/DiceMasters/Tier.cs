/*
 * Holds a TierModel fixed at construction, plus an index and tower that callers set afterwards.
 */
using TorneVik.Dice.Common;

namespace Dice.Client.DiceMasters
{
	public class Tier
	{
		private TierModel _dto;

		public Tier(TierModel tierModel)
		{
			_dto = tierModel;
		}
		
		public TierModel Dto
		{
			get
			{
				return _dto;
			}
		}
		
		public int Index { get; set; }

		public TowerInfoModel Tower { get; set; }
	}
}
