/*
 * Exercises the toast queue with a logged-in client. It waits for the services, logs in only when
 * no user is logged in, and waits for AuthenticationManager.IsReadyToPlay before building toasts.
 * Two achievement toasts and a community event reward toast go to ToasterManager in one Enqueue
 * call; the vanity item toast is built only after the commodity manifest is present and the vanity
 * items have loaded. Two ranked game over toasts then check the winner wording, and the test
 * passes if no step throws and every assertion holds.
 */
using System.Collections;
using System.Collections.Generic;
using Dice.Client;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class ToasterTests : MonoBehaviour
{
    private IEnumerator Start()
    {
        yield return null;

        var userService = CommonServiceFactory.GetService<TorneVik.Client.Services.UserService>();
        // IsLoggedIn is read only after the services report they are initialized.
        yield return new WaitWhile(() => !AppConfig.IsTorneVikServicesInitialized);
        if (!userService.IsLoggedIn)
            yield return StartCoroutine(TestAuthentication.LoginAsUnitTester());
        
        var authManager = CommonServiceFactory.GetService<AuthenticationManager>();
        yield return new WaitWhile(() => !authManager.IsReadyToPlay);

        //AchievementWithProgress Toast
        
        AchievementWithProgress ach = new AchievementWithProgress()
        {
            Title = "You Dun It!",
            AchievementRewards = new List<AchievementReward>(),
            Description = "Ohh dayum. Sick nasty bro, high five!"
        };

        var achR = new AchievementReward() {CommodityKey = "BonusRoll", Quantity = 4};
        ach.AchievementRewards.Add(achR);

        AchievementWithProgress ach2 = new AchievementWithProgress()
        {
            Title = "You Dun It Again!",
            AchievementRewards = new List<AchievementReward>(),
            Description = "Ohh dayumm. Sick nasty bro, high five!"
        };

        var achR2 = new AchievementReward() { CommodityKey = "Stars", Quantity = 4};
        ach2.AchievementRewards.Add(achR2);

        //CommunityEvent Complete Toast
        
        var cme = new CommunityEventModel()
        {
            Name = "Super Mega Double Event",
            PlayerEventCurrency = 5,
            CommodityKey = "BonusRoll"
        };

        var prize = new RewardModel()
        {
            Quantity = 3,
            CommodityKey = "Stars"
        };

        //Enqueue Toasts
        CommonServiceFactory.GetService<ToasterManager>().Enqueue(
            new AchievementToast(ach),
            new DailyAchievementToast(ach2),
            new EventRewardToast(cme, prize)
        );

        //ItemUnlocked Toast
        
        var vIM = CommonServiceFactory.GetService<VanityItemManager>();
        // The manifest must be non-null before FetchAllVanityItems is called; the loop below then
        // polls once per frame until loading finishes.
        yield return new WaitWhile(() => CommonServiceFactory.GetService<CommodityService<DiceCommodityDto>>().CommodityManifest == null);

        vIM.FetchAllVanityItems();

        while (!vIM.HasFinishedLoadingItems)
            yield return null;

        AchievementWithProgress ach3 = new AchievementWithProgress()
        {
            Title = "You Dun It Again!",
            AchievementRewards = new List<AchievementReward>(),
            Description = "Ohh dayumm. Sick nasty bro, high five!"
        };

        var achR3 = new AchievementReward() { CommodityKey = "8bits.VanityDice" };
        ach3.AchievementRewards.Add(achR3);

        // The toast is given ToasterManager.Enqueue as a delegate instead of being enqueued
        // directly here.
        new VanityItemUnlockedToast(ach3, "VanityDice", CommonServiceFactory.GetService<ToasterManager>().Enqueue);
        
        //RankedGameOver Toast: a game the local player won must not name the opponent as winner; a lost one must.
        var won = new RankedGameOverToast(new GameInfoDto { Status = GameStatus.Complete, WinningPlayerId = userService.User.Id, OpponentName = "Rival", Player1 = new PlayerInfoDto(), Player2 = new PlayerInfoDto() });
        var lost = new RankedGameOverToast(new GameInfoDto { Status = GameStatus.Complete, WinningPlayerId = -1, OpponentName = "Rival", Player1 = new PlayerInfoDto(), Player2 = new PlayerInfoDto() });
        IntegrationTest.Assert(!won.Name.Contains("Rival wins"), "Won ranked game toast names the opponent as winner: " + won.Name);
        IntegrationTest.Assert(lost.Name.Contains("Rival wins"), "Lost ranked game toast does not name the opponent as winner: " + lost.Name);

        //Pass Test
        
        IntegrationTest.Pass();
        yield return null;
    }
}
