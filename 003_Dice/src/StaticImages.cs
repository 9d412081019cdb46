/*
 * Hands out sprites, title colors and one texture that are assigned in the Inspector, from a
 * single MonoBehaviour that registers itself with CommonServiceFactory in Start so other code can
 * reach this instance. Most members are read-only properties over serialized fields declared
 * further down the class. The members with logic turn a number or key into an array slot or a
 * named field: player level to badge slot and title color, leaderboard rank, prize tier, user id
 * or name, commodity key, achievement group, season tier and level, and DMS chest rank. Several
 * lookups report missing assets with Debug.LogError but still return what they found, including
 * null.
 */
using UnityEngine;
using TorneVik.Common;

//It is what it sounds like - contains all the uninteresting static images that we use all over the app.
public class StaticImages : MonoBehaviour {

    #region BadgeImages

    /// <summary>
    /// Leaves the level-to-slot mapping to GetLevelBadgeImageIndexForLevel, so the tier width and
    /// the clamping live in one place, then reads that slot directly.
    /// </summary>
    public Sprite LevelBadgeImageSprite(int level) {
        var index = GetLevelBadgeImageIndexForLevel(level);

        var imageSprite = _levelBadgesIconsSprite[index];

        // Comparing with default(Sprite) uses Unity's null check, which also catches a slot whose
        // asset was removed. The error is only logged, so callers still receive null and must cope
        // with it.
        if (imageSprite == default(Sprite))
            Debug.LogError("Level badge image for index " + index + " is missing and should be fixed", this);

        return imageSprite;
    }

    /// <summary>
    /// Integer division groups levels into tiers of NumLevelsPerTier, and the result is clamped to
    /// the array. With 10 levels per tier and 21 slots: level 9 gives 0, level 25 gives 2, level
    /// 300 gives 30 clamped to 20, and level -15 gives -1 clamped to 0.
    /// </summary>
    public int GetLevelBadgeImageIndexForLevel(int level) {
        // Fallback slot returned when no badge array is assigned; the problem is logged rather
        // than thrown.
        var imageIndex = 1;

        if (_levelBadgesIconsSprite == null || _levelBadgesIconsSprite.Length == 0) {
            Debug.LogError("Level badges aren't assigned on StaticImages", this);
        }
        else {
            // NumLevelsPerTier must not be zero, because integer division by zero throws here.
            imageIndex = level / NumLevelsPerTier;
            imageIndex = Mathf.Clamp(imageIndex, 0, _levelBadgesIconsSprite.Length - 1);
        }

        return imageIndex;
    }

    /// <summary>
    /// The bands are inclusive and fixed in code rather than derived from NumLevelsPerTier. Levels
    /// up to 10 are bronze, 11 to 20 silver, 21 to 30 gold, 31 to 40 emerald, and anything above 40
    /// amethyst; zero and negative levels fall into bronze. Level 10 is bronze here while its badge
    /// slot is 1, so changing the tier width does not move these colors.
    /// </summary>
    public Color GetBadgeTitleColorForLevel(int level) {
        if (level <= 10) {
            return _bronzeBadgeTitleColor;
        }
        if (level <= 20) {
            return _silverBadgeTitleColor;
        }
        if (level <= 30) {
            return _goldBadgeTitleColor;
        }
        if (level <= 40) {
            return _emeraldBadgeTitleColor;
        }

        return _amethystBadgeTitleColor;

    }

    #endregion

    #region Rank Top 5 Images

    /// <summary>
    /// RankSprite returns an Rank image sprite for given rank from 1-5 (top five).
    /// </summary>
    /// <returns>Rank Sprite image for the given rank.</returns>
    /// <param name="rank">Rank from 1 to 5.</param>
    public Sprite LeaderboardTopFiveRankSprite(int rank) {
        // An unassigned or empty array yields null after logging. This also keeps the clamp below
        // from getting an upper bound of -1.
        if (_leaderboardTopFiveRankSprite == null || _leaderboardTopFiveRankSprite.Length == 0) {
            Debug.LogError("Rank images aren't assigned on StaticImages", this);
            return null;
        }

        // Converts the 1-based rank to a 0-based slot and clamps it. Rank 1 reads slot 0, rank 5
        // reads slot 4, rank 0 or below reads slot 0, and rank 9 reads the last slot.
        var imageIndex = Mathf.Clamp(rank - 1, 0, _leaderboardTopFiveRankSprite.Length - 1);

        var imageSprite = _leaderboardTopFiveRankSprite[imageIndex];

        if (imageSprite == default(Sprite))
            Debug.LogError("Rank image for index " + imageIndex + " is missing and should be fixed", this);

        return imageSprite;
    }

    #endregion

    #region Tournament Leaders Prize Tier images

    public Sprite TournamentLeaderboardPrizeTierSprite(int tier) {
        // Returns null after logging when nothing is assigned, before the raw index below is read.
        if (_tournamentPrizeTierSprite == null || _tournamentPrizeTierSprite.Length == 0) {
            Debug.LogError("Tournament Prize Tier images aren't assigned on StaticImages", this);
            return null;
        }

        // Unlike the rank lookup, tier is used as a 0-based index without clamping. Callers must
        // pass a value from 0 to the array length minus one, or the read throws.
        var imageSprite = _tournamentPrizeTierSprite[tier];

        if (imageSprite == default(Sprite))
            Debug.LogError("Tournament Prize Tier image for index " + tier + " is missing and should be fixed", this);

        return imageSprite;
    }

    #endregion

    #region Avatar Images

    /// <summary>
    /// The first default profile picture doubles as the fallback avatar for both
    /// GetDefaultProfilePicture overloads; an empty array gives null.
    /// </summary>
    public Sprite DefaultProfilePictureSprite {
        get {
            if (_defaultProfilePictureSprite.Length > 0)
                return _defaultProfilePictureSprite[0];
            else
                return null;
        }
    }

    /// <summary>
    /// Picks a default avatar from the id, so a given user keeps the same picture while the array
    /// is unchanged. The remainder is taken over the array's actual length: with 12 entries, user
    /// 25 gets slot 1 and user 12 gets slot 0. The array needs at least one entry, because a
    /// remainder by zero throws.
    /// </summary>
    public Sprite GetDefaultProfilePicture(int userId) {
        // backup. should never happen
        if (userId < 0)
            return DefaultProfilePictureSprite;

        // ensure cycles at least every 12 users
        int index = userId % _defaultProfilePictureSprite.Length;
        // Negative ids are diverted above because the C# remainder keeps the sign of the dividend,
        // so -5 % 12 would be -5 and not a valid index.
        return _defaultProfilePictureSprite[index];
    }

    /// <summary>
    /// Only the first character of the name counts, so all names starting with the same character
    /// share an avatar. The char converts to its UTF-16 code: 'A' is 65, and 65 % 12 gives slot 5
    /// with 12 entries. Null or empty names take the fallback before the first character is read.
    /// </summary>
    public Sprite GetDefaultProfilePicture(string userName) {
        if (userName == null || userName.Length == 0)
            return DefaultProfilePictureSprite;

        // cycle profile picture based on first character of player name
        int index = userName[0] % _defaultProfilePictureSprite.Length;
        // Char codes are never negative, so no sign check is needed as in the id overload. An
        // empty array still makes the remainder throw.
        return _defaultProfilePictureSprite[index];
    }

    /// <summary>
    /// The plain accessors that follow return their serialized field exactly as assigned in the
    /// Inspector, which may be null.
    /// </summary>
    public Sprite AlternateProfilePictureSprite {
        get { return _alternateProfilePictureSprite; }
    }

    public Sprite UnkownUserGreen {
        get { return _uknownUserGreen; }
    }

    public Sprite DefaultVanityFrameSprite {
        get { return _defaultVanityFrameSprite; }
    }

    public Sprite DefaultVanityDiceSprite {
        get { return _defaultVanityDiceSprite; }
    }

    public Sprite DefaultRankIconSprite {
        get { return _defaultRankIconSprite; }
    }

    public Sprite DefaultBackArrowSprite {
        get { return _defaultBackArrowSprite; }
    }

    public Sprite DefaultInfoIconSprite {
        get { return _defaultInfoIconSprite; }
    }

    public Sprite DiamondsImageSprite {
        get { return _diamondsImageSprite; }
    }

    public Sprite DiamondsImageDarkSprite {
        get { return _diamondsImageDarkSprite; }
    }

    public Sprite BonusRollsImageSprite {
        get { return _bonusRollsImageSprite; }
    }

    public Sprite BonusRollsImageDarkSprite {
        get { return _bonusRollsImageDarkSprite; }
    }

    public Sprite XPBannerSprite {
        get { return _XPBannerSprite; }
    }

    public Sprite LoadingSpinnerSprite {
        get { return _loadingSpinnerSprite; }
    }
    
    public Sprite DefaultDieSprite {
        get { return _defaultDieSprite; }
    }

    /// <summary>
    /// Returns the serialized array itself rather than a copy, so writes through it change what
    /// every caller sees.
    /// </summary>
    public Sprite[] DefaultDiceSkinSprite {
        get { return _defaultDiceSkinSprite; }
    }

    public Sprite[] GameBoardsCellIcons {
        get { return _gameboardsCellIcons; }
    }

    /// <summary>
    /// Keys that StorefrontConstants.Credits classifies as a vanity die or a vanity frame map to
    /// the generic vanity images before the switch runs. The die check comes first, so it wins if a
    /// key matched both.
    /// </summary>
    public Sprite CommodityImageSprite(string commodityKey, bool isDark = false) {
        if (StorefrontConstants.Credits.IsVanityDie(commodityKey))
            return DefaultVanityDiceSprite;

        if (StorefrontConstants.Credits.IsVanityFrame(commodityKey))
            return DefaultVanityFrameSprite;

        // The remaining keys must match these literals exactly, including case. isDark affects
        // only BonusRoll and DiamondDice; Stars ignores it.
        switch (commodityKey) {
            case "BonusRoll":
                return isDark ? BonusRollsImageDarkSprite : BonusRollsImageSprite;

            case "DiamondDice":
                return isDark ? DiamondsImageDarkSprite : DiamondsImageSprite;

            case "Stars":
                return XPBannerSprite;
        }

        // Unrecognised keys return null, so callers need their own fallback image.
        return null;
    }

    #endregion

    #region Achievement Images

    /// <summary>
    /// Chooses between two parallel sets of fields, claimed and unclaimed, by group. Both switches
    /// list the same thirteen groups, so a new group needs a case in each or it falls through to
    /// the winner image.
    /// </summary>
    public Sprite AchievementImageSprite(AchievementGroup group, bool isClaimed, AchievementScope scope) {
        // while the game achievements have specified icons, daily goals 
        // all use the daily achievement icon
        if (scope == AchievementScope.Daily)
            group = AchievementGroup.DailyAchievement;

        // The claimed state is checked after the daily override. Because of that order, any
        // claimed daily goal shows the claimed daily icon whatever its original group.
        if (isClaimed) {
            switch (group) {
                case AchievementGroup.BasicMastery:
                    return _claimedBasicMasteryAchievementSprite;
                case AchievementGroup.DailyAchievement:
                    return _claimedDailyGoalAchievementSprite;
                case AchievementGroup.DiceMasterShowdown:
                    return _claimedDiceMasterShowdownAchievementSprite;
                case AchievementGroup.ExactlyXPoints:
                    return _claimedPreciseScoreAchievementSprite;
                case AchievementGroup.FourKind:
                    return _claimedFourOfKindAchievementSprite;
                case AchievementGroup.LowerSection:
                    return _claimedLowerSectionAchievementSprite;
                case AchievementGroup.ThreeKind:
                    return _claimedThreeOfKindAchievementSprite;
                case AchievementGroup.UpperSection:
                    return _claimedUpperSectionAchievementSprite;
                case AchievementGroup.Winning:
                    return _claimedWinnerAchievementSprite;
                case AchievementGroup.TrickPlay:
                    return _claimedTrickPlayAchievementSprite;
                case AchievementGroup.AtLeastXPoints:
                    return _claimedTotalScoreAchievementSprite;
                case AchievementGroup.WeeklyChallenge:
                    return _claimedWeeklyChallengeAchievementSprite;
                case AchievementGroup.PvPWagering:
                    return _claimedPvpWageringAchievementSprite;
                // Groups without a case show the claimed winner image rather than null.
                default:
                    return _claimedWinnerAchievementSprite;
            }
        }

        // The unclaimed path mirrors the claimed one above, case for case.
        switch (group) {
            case AchievementGroup.BasicMastery:
                return _basicMasteryAchievementSprite;
            case AchievementGroup.DailyAchievement:
                return _dailyGoalAchievementSprite;
            case AchievementGroup.DiceMasterShowdown:
                return _diceMasterShowdownAchievementSprite;
            case AchievementGroup.ExactlyXPoints:
                return _preciseScoreAchievementSprite;
            case AchievementGroup.FourKind:
                return _fourOfKindAchievementSprite;
            case AchievementGroup.LowerSection:
                return _lowerSectionAchievementSprite;
            case AchievementGroup.ThreeKind:
                return _threeOfKindAchievementSprite;
            case AchievementGroup.UpperSection:
                return _upperSectionAchievementSprite;
            case AchievementGroup.Winning:
                return _winnerAchievementSprite;
            case AchievementGroup.TrickPlay:
                return _trickPlayAchievementSprite;
            case AchievementGroup.AtLeastXPoints:
                return _totalScoreAchievementSprite;
            case AchievementGroup.WeeklyChallenge:
                return _weeklyChallengeAchievementSprite;
            case AchievementGroup.PvPWagering:
                return _PvpWageringAchievementSprite;
            // Unlisted groups get the unclaimed winner image, matching the claimed default.
            default:
                return _winnerAchievementSprite;
        }
    }

    #endregion

    #region Season Tier Images

    // Each Tier has 6 levels plus option to equip a tier level badge
    public Sprite GetSeasonIconSprite(int tier, int level) {
        // The level indexes the tier's own array, and a level exactly one past its end returns the
        // first icon of the following tier. With six icons per tier, tier 0 level 5 gives the last
        // tier-0 icon, level 6 gives tier-1 slot 0, and level 7 breaks out and returns null. The
        // level must not be negative, since a negative index passes the length check and then
        // throws.
        switch (tier) {
            case 0:
                if (_seasonTier0IconsSprite.Length > level)
                    return _seasonTier0IconsSprite[level];
                if ((level) == _seasonTier0IconsSprite.Length)
                    return _seasonTier1IconsSprite[0];
                break;
            case 1:
                if (_seasonTier1IconsSprite.Length > level)
                    return _seasonTier1IconsSprite[level];
                if (level == _seasonTier0IconsSprite.Length)
                    return _seasonTier2IconsSprite[0];
                break;
            case 2:
                if (_seasonTier2IconsSprite.Length > level)
                    return _seasonTier2IconsSprite[level];
                if (level == _seasonTier2IconsSprite.Length)
                    return _seasonTier3IconsSprite[0];
                break;
            // Tier 3 has no following array, so one past its end returns the master icon instead.
            case 3:
                if (_seasonTier3IconsSprite.Length > level)
                    return _seasonTier3IconsSprite[level];
                if (level == _seasonTier3IconsSprite.Length)
                    return _seasonMasterTierIconSprite;
                break;
            // Tier 4 returns the single master icon whatever the level.
            case 4:
                return _seasonMasterTierIconSprite;
        }

        // Tiers outside 0 to 4, and levels more than one past a tier's end, end here with null.
        return null;
    }

    #endregion

    #region Tournaments

    public Sprite DefaultHeaderBackgroundSprite {
        get { return _defaultHeaderBackgroundSprite; }
    }

    #endregion

    #region DMS

    public Sprite DefaultDMSMasterBackgroundSprite {
        get { return _defaultDMSMasterBackgroundSprite; }
    }

    public Sprite DefaultDMSTierHeaderChevronSprite {
        get { return _defaultDMSTierHeaderChevronSprite; }
    }

    public Sprite DefaultDMSHighestReachedBannerSprite {
        get { return _defaultDMSHighestReachedBannerSprite; }
    }

    public Sprite DefaultDMSWinStreakBannerSprite {
        get { return _defaultDMSWinStreakBannerSprite; }
    }

    public Sprite DefaultAvatarSlotImageSprite {
        get { return _defaultAvatarSlotImageSprite; }
    }

    public Sprite DefaultAvatarSlotCompletedImageSprite {
        get { return _defaultAvatarSlotCompletedImageSprite; }
    }

    public Sprite DefaultChallengeButtonSprite {
        get { return _defaultChallengeButtonSprite; }
    }

    #endregion

    #region PVP Wins

    public Sprite PVPBronzeTrophySprite {
        get { return _pvpBronzeTrophySprite; }
    }

    public Sprite PVPSilverTrophySprite {
        get { return _pvpSilverTrophySprite; }
    }

    public Sprite PVPGoldTrophySprite {
        get { return _pvpGoldTrophySprite; }
    }

    #endregion

    #region Tournaments

    public Sprite DefaultBronzeTrophySprite {
        get { return _defaultBronzeTrophySprite; }
    }

    public Sprite DefaultSilverTrophySprite {
        get { return _defaultSilverTrophySprite; }
    }

    public Sprite DefaultGoldTrophySprite {
        get { return _defaultGoldTrophySprite; }
    }

    public Sprite DefaultFastPlayIconSprite {
        get { return _defaultFastPlayIconSprite; }
    }

    public Sprite DefaultFastPlayBronzeIconSprite {
        get { return _defaultFastPlayBronzeIconSprite; }
    }

    public Sprite DefaultFastPlaySilverIconSprite {
        get { return _defaultFastPlaySilverIconSprite; }
    }

    public Sprite DefaultTournamentDeatilBronzeSprite {
        get { return _tournamentDetailBronzeSprite; }
    }

    public Sprite DefaultTournamentDeatilSilverSprite {
        get { return _tournamentDetailSilverSprite; }
    }

    public Sprite DefaultTournamentDeatilGoldSprite {
        get { return _tournamentDetailGoldSprite; }
    }

    #endregion

    #region Scratchers

    public Sprite ScratcherHowToPlayHighlight {
        get {
            return _scratcherHowToPlayHighlight;
        }
    }

    public Sprite ScratcherHowToPlay {
        get {
            return _scratcherHowToPlay;
        }
    }

    public Texture2D DefaultScratcher {
        get {
            return _defaultScratcher;
        }
    }

    #endregion

    #region Next Up Cell Images

    public Sprite DefaultFastPlayGoldIconSprite {
        get { return _defaultFastPlayGoldIconSprite; }
    }

    public Sprite DefaultTournamentIconSprite {
        get { return _defaultTournamentIconSprite; }
    }

    public Sprite DefaultPremiumTournamentIconSprite {
        get { return _defaultPremiumTournamentIconSprite; }
    }

    public Sprite DefaultCustomerServiceIconSprite {
        get { return _defaultCustomerServiceIconSprite; }
    }

    #endregion

    #region Base Members

    /// <summary>
    /// Unity calls Start once the component is enabled, just before its first Update. From that
    /// point on this instance is registered with CommonServiceFactory under the StaticImages type.
    /// </summary>
    private void Start() {
        CommonServiceFactory.Register<StaticImages>(this);
    }

    #endregion

    #region Profile Pictures

    /// <summary>
    /// With [SerializeField], Unity replaces these initializers with the values saved in the
    /// Inspector, so array lengths here are only defaults. The lookups above read Length at run
    /// time for that reason.
    /// </summary>
    [SerializeField]  
    private Sprite[] _defaultProfilePictureSprite = new Sprite[12];
    
    #endregion

    #region BadgeImages

    [SerializeField] private Color _bronzeBadgeTitleColor;
    [SerializeField] private Color _silverBadgeTitleColor;
    [SerializeField] private Color _goldBadgeTitleColor;
    [SerializeField] private Color _emeraldBadgeTitleColor;
    [SerializeField] private Color _amethystBadgeTitleColor;

    /// <summary>
    /// NumLevelsPerTier is the divisor for badge slots and must stay above zero. The title-color
    /// thresholds in GetBadgeTitleColorForLevel are separate constants and do not follow it.
    /// </summary>
    [Header("Level Badge Images")]
    [SerializeField] int NumLevelsPerTier = 10;
    /// <summary>
    /// With 21 slots and 10 levels per tier, every level from 200 upward shares the last badge.
    /// </summary>
    [SerializeField] Sprite[] _levelBadgesIconsSprite = new Sprite[21];

    #endregion

    #region Rank Top 5 Images

    [Header("Leaderboard Top Five Rank Images")]
    [SerializeField] Sprite[] _leaderboardTopFiveRankSprite = new Sprite[5];

    #endregion

    #region Tournament Leaders Prize Tier images

    [Header("Tournament Prize Tier Images")]
    [SerializeField] Sprite[] _tournamentPrizeTierSprite = new Sprite[5];

    #endregion

    #region Avatars

    [SerializeField] private Sprite _alternateProfilePictureSprite;

    [SerializeField] private Sprite _uknownUserGreen;

    [SerializeField] private Sprite _defaultVanityFrameSprite;

    [SerializeField] private Sprite _defaultVanityDiceSprite;

    [SerializeField] private Sprite _defaultRankIconSprite;

    [SerializeField] private Sprite _diamondsImageSprite;

    [SerializeField] private Sprite _diamondsImageDarkSprite;

    [SerializeField] private Sprite _bonusRollsImageSprite;

    [SerializeField] private Sprite _bonusRollsImageDarkSprite;

    [SerializeField] private Sprite _defaultBackArrowSprite;

    [SerializeField] private Sprite _defaultInfoIconSprite;

    [SerializeField] private Sprite _defaultHeaderBackgroundSprite;
    
    [SerializeField] private Sprite _XPBannerSprite;

    [SerializeField] private Sprite _EventCurrencyClueSprite;

    [SerializeField] private Sprite _AchievementsSprite;

    [SerializeField] private Sprite _loadingSpinnerSprite;

    [SerializeField] private Sprite _defaultDieSprite;

    [SerializeField] private Sprite[] _defaultDiceSkinSprite;

    #endregion

    #region Gameboards

    [Header("Gameboards")]
    [SerializeField] private Sprite[] _gameboardsCellIcons;

    #endregion

    #region DMS Images

    [SerializeField]
    [Header("DMS Images")]
    private Sprite _defaultDMSMasterBackgroundSprite;

    [SerializeField] private Sprite _defaultDMSTierHeaderChevronSprite;

    [SerializeField] private Sprite _defaultDMSHighestReachedBannerSprite;

    [SerializeField] private Sprite _defaultDMSWinStreakBannerSprite;

    [SerializeField] private Sprite _defaultAvatarSlotImageSprite;

    [SerializeField] private Sprite _defaultAvatarSlotCompletedImageSprite;

    [SerializeField] private Sprite _defaultChallengeButtonSprite;

    /// <summary>
    /// Read only through GetDmsChestSprite, which clamps the rank into this array. It needs at
    /// least one entry, or the clamp yields -1.
    /// </summary>
    [SerializeField] private Sprite[] _dmsChestsSprite;
    
    #endregion

    #region PVP

    [Header("PVP Stats Images")]

    [SerializeField] private Sprite _pvpBronzeTrophySprite;

    [SerializeField] private Sprite _pvpSilverTrophySprite;

    [SerializeField] private Sprite _pvpGoldTrophySprite;

    #endregion 

    #region Tournaments

    [Header("Tournament Images")]
    [SerializeField] private Sprite _defaultBronzeTrophySprite;

    [SerializeField] private Sprite _defaultSilverTrophySprite;

    [SerializeField] private Sprite _defaultGoldTrophySprite;

    [SerializeField] private Sprite _defaultFastPlayIconSprite;

    [SerializeField] private Sprite _defaultFastPlayBronzeIconSprite;

    [SerializeField] private Sprite _defaultFastPlaySilverIconSprite;

    [SerializeField] private Sprite _defaultFastPlayGoldIconSprite;

    [SerializeField] private Sprite _defaultTournamentIconSprite;

    [SerializeField] private Sprite _defaultPremiumTournamentIconSprite;

    [SerializeField] private Sprite _defaultCustomerServiceIconSprite;

    [SerializeField] private Sprite _tournamentDetailBronzeSprite;

    [SerializeField] private Sprite _tournamentDetailSilverSprite;

    [SerializeField] private Sprite _tournamentDetailGoldSprite;

    #endregion

    #region Leaders

    [Header("Season Rank Images")]
    [SerializeField] private Sprite[] _seasonTier0IconsSprite = new Sprite[6];
    [SerializeField] private Sprite[] _seasonTier1IconsSprite = new Sprite[6];
    [SerializeField] private Sprite[] _seasonTier2IconsSprite = new Sprite[6];
    [SerializeField] private Sprite[] _seasonTier3IconsSprite = new Sprite[6];
    
    /// <summary>
    /// Returned for tier 4 and for the level just past the end of tier 3.
    /// </summary>
    [SerializeField] private Sprite _seasonMasterTierIconSprite;

    #endregion

    #region Achievements

    [Header("Achievement Images")]
    // Unclaimed images
    [SerializeField] private Sprite _dailyGoalAchievementSprite;
    [SerializeField] private Sprite _diceMasterShowdownAchievementSprite;
    [SerializeField] private Sprite _totalScoreAchievementSprite;
    [SerializeField] private Sprite _basicMasteryAchievementSprite;
    [SerializeField] private Sprite _preciseScoreAchievementSprite;
    [SerializeField] private Sprite _fourOfKindAchievementSprite;
    [SerializeField] private Sprite _lowerSectionAchievementSprite;
    [SerializeField] private Sprite _threeOfKindAchievementSprite;
    [SerializeField] private Sprite _tournamentAchievementSprite;
    [SerializeField] private Sprite _trickPlayAchievementSprite;
    [SerializeField] private Sprite _upperSectionAchievementSprite;
    [SerializeField] private Sprite _winnerAchievementSprite;
    [SerializeField] private Sprite _weeklyChallengeAchievementSprite;
    [SerializeField] private Sprite _PvpWageringAchievementSprite;

    [Header("Claimed Achievement Images")]
    // Claimed images
    [SerializeField] private Sprite _claimedDailyGoalAchievementSprite;
    [SerializeField] private Sprite _claimedDiceMasterShowdownAchievementSprite;
    [SerializeField] private Sprite _claimedTotalScoreAchievementSprite;
    [SerializeField] private Sprite _claimedBasicMasteryAchievementSprite;
    [SerializeField] private Sprite _claimedPreciseScoreAchievementSprite;
    [SerializeField] private Sprite _claimedFourOfKindAchievementSprite;
    [SerializeField] private Sprite _claimedLowerSectionAchievementSprite;
    [SerializeField] private Sprite _claimedThreeOfKindAchievementSprite;
    [SerializeField] private Sprite _claimedTournamentAchievementSprite;
    [SerializeField] private Sprite _claimedTrickPlayAchievementSprite;
    [SerializeField] private Sprite _claimedUpperSectionAchievementSprite;
    [SerializeField] private Sprite _claimedWinnerAchievementSprite;
    [SerializeField] private Sprite _claimedWeeklyChallengeAchievementSprite;
    [SerializeField] private Sprite _claimedPvpWageringAchievementSprite;
    
    #endregion

    #region Event Lobby

    [Header("Event Lobby")]
    [SerializeField] private Sprite _dailyAwardCellIconSprite;
    [SerializeField] private Sprite _specialEventIconSprite;

    #endregion

    #region Scratchers

    [Header("Scratchers")]
    [SerializeField] private Sprite _scratcherHowToPlay;
    [SerializeField] private Sprite _scratcherHowToPlayHighlight;
    /// <summary>
    /// A Texture2D rather than a Sprite, exposed through DefaultScratcher.
    /// </summary>
    [SerializeField] private Texture2D _defaultScratcher;

    #endregion

    #region DMS Images

    /// <summary>
    /// Direct accessors for single achievement icons, bypassing the group and daily mapping in
    /// AchievementImageSprite.
    /// </summary>
    public Sprite DailyGoalAchievementSprite {
        get { return _dailyGoalAchievementSprite; }
    }

    public Sprite DiceMasterShowdownAchievementSprite {
        get { return _diceMasterShowdownAchievementSprite; }
    }

    public Sprite TotalScoreAchievementSprite {
        get { return _totalScoreAchievementSprite; }
    }

    public Sprite BasicMasteryAchievementSprite {
        get { return _basicMasteryAchievementSprite; }
    }

    public Sprite PreciseScoreAchievementSprite {
        get { return _preciseScoreAchievementSprite; }
    }

    public Sprite FourOfKindAchievementSprite {
        get { return _fourOfKindAchievementSprite; }
    }

    public Sprite LowerSectionAchievementSprite {
        get { return _lowerSectionAchievementSprite; }
    }

    public Sprite ThreeOfKindAchievementSprite {
        get { return _threeOfKindAchievementSprite; }
    }

    public Sprite TournamentAchievementSprite {
        get { return _tournamentAchievementSprite; }
    }

    public Sprite TrickPlayAchievementSprite {
        get { return _trickPlayAchievementSprite; }
    }

    public Sprite UpperSectionAchievementSprite {
        get { return _upperSectionAchievementSprite; }
    }

    public Sprite WinnerAchievementSprite {
        get { return _winnerAchievementSprite; }
    }

    public Sprite ClaimedDailyGoalAchievementSprite {
        get { return _claimedDailyGoalAchievementSprite; }
    }

    public Sprite ClaimedDiceMasterShowdownAchievementSprite {
        get { return _claimedDiceMasterShowdownAchievementSprite; }
    }

    public Sprite ClaimedTotalScoreAchievementSprite {
        get { return _claimedTotalScoreAchievementSprite; }
    }

    public Sprite ClaimedBasicMasteryAchievementSprite {
        get { return _claimedBasicMasteryAchievementSprite; }
    }

    public Sprite ClaimedPreciseScoreAchievementSprite {
        get { return _claimedPreciseScoreAchievementSprite; }
    }

    public Sprite ClaimedFourOfKindAchievementSprite {
        get { return _claimedFourOfKindAchievementSprite; }
    }

    public Sprite ClaimedLowerSectionAchievementSprite {
        get { return _claimedLowerSectionAchievementSprite; }
    }

    public Sprite ClaimedThreeOfKindAchievementSprite {
        get { return _claimedThreeOfKindAchievementSprite; }
    }

    public Sprite ClaimedTournamentAchievementSprite {
        get { return _claimedTournamentAchievementSprite; }
    }

    public Sprite ClaimedTrickPlayAchievementSprite {
        get { return _claimedTrickPlayAchievementSprite; }
    }

    public Sprite ClaimedUpperSectionAchievementSprite {
        get { return _claimedUpperSectionAchievementSprite; }
    }

    public Sprite ClaimedWinnerAchievementSprite {
        get { return _claimedWinnerAchievementSprite; }
    }

    public Sprite DailyAwardCellIconSprite {
        get { return _dailyAwardCellIconSprite; }
    }

    public Sprite SpecialEventIconSprite {
        get { return _specialEventIconSprite; }
    }

    /// <summary>
    /// The rank is a 0-based index here, unlike the 1-based leaderboard rank, and it is clamped.
    /// With 4 chests, rank -2 reads slot 0 and rank 10 reads slot 3.
    /// </summary>
    public Sprite GetDmsChestSprite(int rank) {
        return _dmsChestsSprite[Mathf.Clamp(rank, 0, _dmsChestsSprite.Length - 1)];
    }

    #endregion

    #region Tree Climb 

    [Header("TreeClimb")]
    [SerializeField] private Sprite _treeClimbGameCellIconSprite;

    public Sprite TreeClimbGameCellIconSprite {
        get { return _treeClimbGameCellIconSprite; }
    }

    #endregion
    
}
