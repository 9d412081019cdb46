/*
 * Wraps one suggested gifting-game user as the data for a gift-duplicate buddy cell; the buddy is
 * fixed at construction.
 */
using System.Runtime.CompilerServices;
using TorneVik.Dice.Common.GiftingGame;

public class SelectGiftDuplicateBuddyCellChallengeModel
{
	public SelectGiftDuplicateBuddyCellChallengeModel(SuggestedGiftingGameUserDto buddy)
	{
		this.buddy = buddy;
	}

	public SuggestedGiftingGameUserDto buddy { get; private set; }
}
