/*
 * Shows a rank-up dialog with the player's picture, vanity frame, new rank image, rank text and
 * rewards. OnLoaded registers the instance. The static ShowRankUpDialog finds it, sets Rewards and
 * pushes it onto the root view stack, and ClickContinue pops it. Setting Rewards reads the latest
 * player data, loads images with defaults shown first, and raises change notifications.
 * RankAchieved and Reward build localized strings whose default texts mark insertion points with
 * "~".
 */
using Dice.Client;
using Dice.Client.Modules.Localization;
using RentaFen;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Dice.Common;

public class DiceDuelsRankUpViewModel : ViewModel
{
    public DiceDuelsRankUpViewModel() { }

    PlayerInfoManager _playerInfoManager;
    RankedPlayManager _rankedPlayManager;

    CommodityAndQuantityModel[] _rewards;
    PlayerDto _player;
    Sprite _playerProfilePicture;
    Sprite _playerVanityFrame;
    Sprite _playerRankImage;
    
    private void OnLoaded()
    {
        CommonServiceFactory.Register<DiceDuelsRankUpViewModel>(this);
        // Also stored on the Views service, alongside the service registration.
        CommonServiceFactory.GetService<Views>().DiceDuelsRankUpViewModel = this;
    }

    protected override void Start()
    {
        base.Start();
        _playerInfoManager = CommonServiceFactory.GetService<PlayerInfoManager>();
        _rankedPlayManager = CommonServiceFactory.GetService<RankedPlayManager>();
    }

    public static void ShowRankUpDialog(CommodityAndQuantityModel[] rewards)
    {
        var drewr = CommonServiceFactory.GetService<DiceDuelsRankUpViewModel>();
        // If no instance has been registered yet, the call does nothing and no dialog is shown.
        if(drewr != null)
        {
            drewr.Rewards = rewards;
            CommonServiceFactory.GetService<RootViewStack>().Push(drewr, true, true);
        }
    }

    public CommodityAndQuantityModel[] Rewards
    {
        get { return _rewards; }
        set {
            _rewards = value;
            // Rewards can be set before Start has run, so the managers are fetched here when still
            // missing.
            if(_playerInfoManager == null) { _playerInfoManager = CommonServiceFactory.GetService<PlayerInfoManager>(); }
            if(_rankedPlayManager == null) { _rankedPlayManager = CommonServiceFactory.GetService<RankedPlayManager>(); }
            _player = _playerInfoManager.LatestPlayerData;
            LoadImages();
            RaisePropertyChanged(null, null);
        }
    }

    void LoadImages()
    {
        // Without player data no images load and the sprites keep their previous values.
        if(_player == null) { return; }
        TextureManager tm = CommonServiceFactory.GetService<TextureManager>();
        _playerProfilePicture = CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(_player.UserId);
        RaisePropertyChanged("PlayerProfilePicture", PlayerProfilePicture);
        // The medium picture replaces the default one once the download callback fires.
        tm.GetSpriteAsync(_player.PictureUrlMedium, true, delegate(Sprite texture)
        {
            _playerProfilePicture = texture;
            RaisePropertyChanged("PlayerProfilePicture", PlayerProfilePicture);
        });

        _playerVanityFrame = CommonServiceFactory.GetService<StaticImages>().DefaultVanityFrameSprite;
        RaisePropertyChanged("PlayerVanityFrame", PlayerVanityFrame);

        VanityItemManager vim = CommonServiceFactory.GetService<VanityItemManager>();
        StartCoroutine(vim.GetEquippedCommodityKeyFromDomain("VanityFrames", delegate (string key)
        {
            vim.LoadVanityFrameSpriteFromCommodityKey(key, delegate (Sprite texture)
            {
                _playerVanityFrame = texture;
                RaisePropertyChanged("PlayerVanityFrame", PlayerVanityFrame);
            });
        }));
        
        // The rank image is chosen from the player's ranked wins and master win streak.
        _playerRankImage = _rankedPlayManager.GetRankImage(_player.RankedPlayRank.Wins, _player.RankedPlayRank.MasterWinStreak);
        RaisePropertyChanged("PlayerRankImage", PlayerRankImage);
    }
    
    public void ClickContinue()
    {
        CommonServiceFactory.GetService<RootViewStack>().Pop();
    }

    public Sprite PlayerProfilePicture
    {
        get { return _playerProfilePicture; }
    }
    public Sprite PlayerVanityFrame
    {
        get { return _playerVanityFrame; }
    }
    public Sprite PlayerRankImage
    {
        get { return _playerRankImage; }
    }

    public string RankAchieved
    {
        get
        {
            // Returns null when the manager or the player data is missing.
            if(_rankedPlayManager == null || _player == null)
            {
                return null;
            }
            int tierIndex = _rankedPlayManager.GetTierIndex(_player.RankedPlayRank.Wins, _player.RankedPlayRank.MasterWinStreak);
            int levelIndex = _rankedPlayManager.GetLevelIndex(_player.RankedPlayRank.Wins, _player.RankedPlayRank.MasterWinStreak, tierIndex);
            // For example, tier 2 and level 1 give "Rank_2_1", which is turned into sprite text
            // and placed into the "~achieved!" string.
            var rank = string.Format("Rank_{0}_{1}", tierIndex, levelIndex);
            return LocalizationManager.GetString("RankAchieved", "~achieved!", "Rank achieved shown on rank up dialog").LeanFormat(CommodityStringHelper.GetSprite(rank));
        }
    }

    public string Reward
    {
        get
        {
            // With no rewards this returns null. With two or more, only the first two are shown. A
            // reward of quantity 100 becomes "100" followed by its commodity sprite text.
            if(_rewards == null || _rewards.Length == 0)
            {
                return null;
            }
            else if (_rewards.Length > 1)
            {
                return LocalizationManager.GetString("RankUpDialogMultipleRewards", "You win ~ + ~", "Multiple rewards shown on rank up dialog").LeanFormat(new object[] { _rewards[0].Quantity + CommodityStringHelper.GetSprite(_rewards[0].CommodityKey), _rewards[1].Quantity + CommodityStringHelper.GetSprite(_rewards[1].CommodityKey) });
            }
            else
            {
                return LocalizationManager.GetString("RankUpDialogReward", "You win ~", "Reward shown on rank up dialog").LeanFormat(_rewards[0].Quantity + CommodityStringHelper.GetSprite(_rewards[0].CommodityKey));
            }
        }
    }

}
