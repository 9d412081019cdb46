/*
 * Turns the TournamentRankStanding handed to SetData into the text and trophy sprite of one
 * tournament rank cell. SetData stores the standing and picks the sprite once, while the text
 * properties are worked out again on every read.
 */
using RentaFen;
using TorneVik.Common;
using Dice.Client.Modules.Localization;

using UnityEngine;


    public class ActiveTournamentCellViewModel : ViewModel
    {
        TournamentRankStanding _tournamentRank;
        Sprite _rankImage;

        public ActiveTournamentCellViewModel() : base() { }

        /// <summary>
        /// The cast throws InvalidCastException for any other type. Null data leaves the text
        /// properties on their fallbacks. Null data, or a RankThreshold other than 1, 2 or 3,
        /// leaves _rankImage holding whatever an earlier SetData assigned.
        /// </summary>
        public override void SetData(object data){
                _tournamentRank = (TournamentRankStanding)data;
                SetRankImage();
        }
    
        public string RankText {
            get {
                if (_tournamentRank != null) {
                    // Only threshold 1 gets the first-place wording; threshold 10, for example,
                    // formats to "Top 10".
                    if (_tournamentRank.RankThreshold == 1) {
                        return LocalizationManager.GetString("FirstPlace", "1st Place", "Displayed on the tournament cell for grand prize.");
                    }
                    return string.Format(LocalizationManager.GetString("RankThreshold", "Top {0}", "Displayed on the tournament cell for the rank threshold."), _tournamentRank.RankThreshold);
                }
                return string.Empty;
            }
        }

        public string ScoreToBeatText {
            get {
            if (_tournamentRank != null)
            {
                return string.Format(LocalizationManager.GetString("ScoreToBeat", "Score to Beat: {0}", "Displayed on the tournament cell for each rank."), _tournamentRank.RankScore);
            }
            // With no standing, the same label is formatted with an empty string, so it shows
            // without a number.
            return string.Format(LocalizationManager.GetString("ScoreToBeat", "Score to Beat: {0}", "Displayed on the tournament cell for each rank."), string.Empty);
            }
        }

        public string PrizeText {
            get { return string.Empty; }
        }

        public Sprite RankImage {
            get {
                return _rankImage;
            }
        }

        void SetRankImage(){
            if (_tournamentRank != null) {
                // StaticImages is looked up only when there is a standing, so null data never
                // touches the image service.
                StaticImages images = CommonServiceFactory.GetService<StaticImages>();
                if (_tournamentRank.RankThreshold == 1) {
                    _rankImage = images.DefaultGoldTrophySprite;
                } else if (_tournamentRank.RankThreshold == 2) {
                    _rankImage = images.DefaultSilverTrophySprite;
                } else if (_tournamentRank.RankThreshold == 3) {
                    _rankImage = images.DefaultBronzeTrophySprite;
                }
            } 
        }
    }
