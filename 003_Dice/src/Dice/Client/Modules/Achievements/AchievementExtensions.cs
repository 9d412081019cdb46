/*
 * Reads typed metadata out of achievements and maps each achievement to a localized section
 * header. The two metadata getters parse the achievement's Metadata JSON with Json.NET, into a
 * group object or a level object. They cache the result per achievement Id in static dictionaries,
 * so each Id is parsed at most once per type for the life of the process. GetLocalizedSectionTitle
 * uses the group getter unless the achievement is daily, then switches on the group to pick a
 * header string.
 */
using TorneVik.Common;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

using Dice.Client.Modules.Localization;

namespace Dice.Client.Modules.Achievements
{
    public static class AchievementExtensions
    {
		/// <summary>
		/// Keyed by achievement Id, and null results are stored too. An Id with empty Metadata is
		/// not parsed again, and a later change to that achievement's Metadata is never seen.
		/// </summary>
		private static Dictionary<int, AchievementGroupMetadata> _groupMetaDataById = new Dictionary<int, AchievementGroupMetadata>();
		/// <summary>
		/// A separate cache, so the same Metadata JSON can be read as either type without one
		/// result hiding the other.
		/// </summary>
		private static Dictionary<int, LevelAchievementMetadataDto> _levelMetaDataById = new Dictionary<int, LevelAchievementMetadataDto>();
		
        /// <summary>
        /// Returns null when Metadata is null or empty. JSON without an AchievementGroup field
        /// gives the enum's default value. Malformed JSON makes DeserializeObject throw before
        /// anything is cached, so the next call tries again.
        /// </summary>
        public static AchievementGroupMetadata GetAchievementGroupMetaData(this TorneVik.Common.Achievement achievement)
        {
			AchievementGroupMetadata groupMetadata = null;
			
			if (!_groupMetaDataById.TryGetValue(achievement.Id, out groupMetadata))
			{
				if(!string.IsNullOrEmpty(achievement.Metadata)) {
					groupMetadata = JsonConvert.DeserializeObject<AchievementGroupMetadata>(achievement.Metadata);
				}
				// Stored even when null, so an achievement with empty metadata is looked up only
				// once.
				_groupMetaDataById[achievement.Id] = groupMetadata;
			}
			
			return groupMetadata;
        }
		
		/// <summary>
		/// Same caching rules as the group getter. For example, {"Level":3} gives a DTO with Level
		/// 3, and JSON without Level gives 0.
		/// </summary>
		public static LevelAchievementMetadataDto GetLevelAchievementMetadataDto(this TorneVik.Common.Achievement achievement)
        {
			LevelAchievementMetadataDto metadataDto = null;
			
			if (!_levelMetaDataById.TryGetValue(achievement.Id, out metadataDto))
			{
				if(!string.IsNullOrEmpty(achievement.Metadata)) {
					metadataDto = JsonConvert.DeserializeObject<LevelAchievementMetadataDto>(achievement.Metadata);
				}
				_levelMetaDataById[achievement.Id] = metadataDto;
			}
			
			return metadataDto;
        }

		/// <summary>
		/// Gets the localized section title.
		/// </summary>
		/// <returns>The string value for the Achievement's title's section.</returns>
		/// <param name="achievement">Achievement.</param>
		public static string GetLocalizedSectionTitle(this TorneVik.Common.Achievement achievement)
		{
			string localizedSectionTitle = string.Empty;
			
			// Get the achievement group from the achievement metadata.
			AchievementGroup achievementGroup = global::AchievementGroup.unknown;
			
			// Daily scope skips the metadata lookup, so a daily achievement's Metadata is never
			// parsed here.
			if (achievement.Scope == AchievementScope.Daily)
			{
				// Hardcode.  This type of achievement is the daily.
				achievementGroup = global::AchievementGroup.DailyAchievement;
			}
			else
			{
				// Pull data from meta data for this achievement.
				AchievementGroupMetadata metaData = achievement.GetAchievementGroupMetaData();
				if (metaData != null)
				{
					achievementGroup = metaData.AchievementGroup;
				}
				else
				{
					// Non-daily achievements with no group metadata return null rather than an
					// empty string. Null means no metadata, and empty means a group that has no
					// header.
					return null;
				}
			}

			// Switch the achievement metadata on the localized keys.
			switch(achievementGroup)
			{
				case global::AchievementGroup.AtLeastXPoints:
					// Each header comes from LocalizationManager.GetString, called with a key, an
					// English text and a note on where the text appears.
					localizedSectionTitle = LocalizationManager.GetString("TotalScoreSectionHeader", "Total Score", "This is the title of the Total Score (At Least) section of the Awards Page");
					break;
				case global::AchievementGroup.BasicMastery:
					localizedSectionTitle = LocalizationManager.GetString("BasicMasterySectionHeader", "Basic Mastery", "This is the title of the Basic Mastery section of the Awards Page");
					break;
				case global::AchievementGroup.Claim:
					// Claim, unknown, both Vanity groups and any group not listed give an empty
					// title.
					localizedSectionTitle = string.Empty;
					break;
				case global::AchievementGroup.DailyAchievement:
					localizedSectionTitle = LocalizationManager.GetString("DailyGoalSectionHeader", "Daily Goal", "This is the title of the Daily Goal section of the Awards Page");
					break;
				case global::AchievementGroup.DiceMasterShowdown:
					localizedSectionTitle = LocalizationManager.GetString("DiceMasterSectionHeader", "Dice Master Showdown", "This is the title of the Dice Master section of the Awards Page");
					break;
				case global::AchievementGroup.ExactlyXPoints:
					localizedSectionTitle = LocalizationManager.GetString("PreciseScoreSectionHeader", "Precise Score", "This is the title of the Precise Score (Exactly) section of the Awards Page");
					break;
				case global::AchievementGroup.FourKind:
					localizedSectionTitle = LocalizationManager.GetString("FourKindSectionHeader", "Four of a Kind", "This is the title of the Four of a Kind section of the Awards Page");
					break;
				case global::AchievementGroup.LowerSection:
					localizedSectionTitle = LocalizationManager.GetString("LowerSectionHeader", "Lower Section", "This is the title of the Lower Section of the Awards Page");
					break;
				case global::AchievementGroup.ThreeKind:
					localizedSectionTitle = LocalizationManager.GetString("ThreeKindSectionHeader", "Three of a Kind", "This is the title of the Three of a Kind Section of the Awards Page");
					break;
				case global::AchievementGroup.Tournament:
					localizedSectionTitle = LocalizationManager.GetString("TournamentSectionHeader", "Tournament", "This is the title of the Tournament Section of the Awards Page");
					break;
				case global::AchievementGroup.TrickPlay:
					localizedSectionTitle = LocalizationManager.GetString("TrickPlaySectionHeader", "Trick Play", "This is the title of the Trick Play Section of the Awards Page");
					break;
				case global::AchievementGroup.unknown:
					localizedSectionTitle = string.Empty;
					break;
				case global::AchievementGroup.UpperSection:
					localizedSectionTitle = LocalizationManager.GetString("UpperSectionHeader", "Upper Section", "This is the title of the Upper Section of the Awards Page");
					break;
				case global::AchievementGroup.VanityDice:
					localizedSectionTitle = string.Empty;
					break;
				case global::AchievementGroup.VanityFrames:
					localizedSectionTitle = string.Empty;
					break;
				case global::AchievementGroup.Winning:
					localizedSectionTitle = LocalizationManager.GetString("WinnerSectionHeader", "Winner", "This is the title of the Winner Section of the Awards Page");
					break;
				case global::AchievementGroup.WeeklyChallenge:
					localizedSectionTitle = LocalizationManager.GetString("WeeklyChallengeSectionheader", "Weekly Challenge", "This is the title of the Weekly Challenge Section of the Awards Page");
					break;
				case global::AchievementGroup.PvPWagering:
					localizedSectionTitle = LocalizationManager.GetString("PvpWageringAwardSectionHeader", "High Rollers", "This is the title of the PvP Wagering Section of the Award");
					break;
				// Catches any group value that has no case above.
				default:
					localizedSectionTitle = string.Empty;
					break;
			}

			return localizedSectionTitle;
		}
		
    }
}
