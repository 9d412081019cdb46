/*
 * Builds a ranked game-over toast from a game DTO. It keeps the DTO, shows the first win reward as
 * the prize when ante rewards exist, and writes the score as "score1-score2". The name says
 * whether the game was a tie, a local win, or a win by the opponent, by comparing the winner's id
 * with the current user's id.
 */
using Dice.Client.Modules.Localization;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class RankedGameOverToast : Toast
{
    public RankedGameOverToast(GameInfoDto dto)
        : base(ToastType.RankedGameOver)
    {
        GameDto = dto;

        CommodityAndQuantityModel winReward = null;
        if(dto != null && dto.PlayerCreatedRankedPlayAnteRewards != null)
        {
            winReward = dto.PlayerCreatedRankedPlayAnteRewards.WinRewards[0];
        }
        

        if (winReward != null)
        {
            PrizeCount = winReward.Quantity;
            PrizeTexture = CommonServiceFactory.GetService<StaticImages>().CommodityImageSprite(winReward.CommodityKey);
        }

        var score1 = dto.Player1.Score;
        var score2 = dto.Player2.Score;
        
        // Only LocalTieOver takes the tie text, with the opponent name appended directly. Any
        // other status is treated as a finished game with a winner.
        if (dto.Status == GameStatus.LocalTieOver)
        {
            Name = LocalizationManager.GetString("TiedGameOverToast", "You tied!",
                                        "Title of game over toast show after a game ends in a tie") + dto.OpponentName;
            // For scores 12 and 9, this reads "12-9".
            Description = score1 + "-" + score2;
        }
        else
        {
            Name = LocalizationManager.GetString("NonTieGameOverToast", "Duel",
                         "Title of game over toast show after a game is finished") + ": " +
                         (dto.WinningPlayerId == CommonServiceFactory.GetService<TorneVik.Client.Services.UserService>().User.Id ?
                         LocalizationManager.GetString("WonGameOverToast", "You win!",
                         "Shown after the title of game over toast when the local player won") : dto.OpponentName + " wins!");
			Description = score1 + "-" + score2;
        }
    }

    public GameInfoDto GameDto { get; set; }
}
