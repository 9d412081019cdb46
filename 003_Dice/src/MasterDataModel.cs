/*
 * Wraps one MasterChallengeModel in a public field, set by the constructor.
 */
using TorneVik;
using TorneVik.Dice.Common;

public class MasterDataModel
{
	public MasterChallengeModel diceMaster;

	public MasterDataModel(MasterChallengeModel data)
	{
		diceMaster = data;
	}
}
