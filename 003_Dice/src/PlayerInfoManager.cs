/*
 * Holds the signed-in player's profile data and caches other players on disk, one file per user
 * id. The user record arrives through the write-only UserInfo setter, which also marks the player
 * as loaded. While that record is null, the getters return an empty string, zero or a default
 * picture. In Start it listens to GamesManager, and each "Games" change recomputes
 * LastOpponentAdded from the game with the latest move, but only while LatestPlayerData is null.
 */
using System.Linq;
using Dice.Client;
using Dice.Client.Modules.Game;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using System.IO;

[RegisteredSingleton]
public class PlayerInfoManager : PropertyNotifyingMonoBehaviour
{
	#region Private Member Variables
    private UserGetResponse _userInfo;
    private bool _isPlayerLoaded;
	private PlayerProfilePictures _profilePictures = new PlayerProfilePictures();
	private PlayerDto _latestPlayerData;
	private PlayerDto _lastOpponentAdded;
	#endregion Private Member Variables

	#region Unity Methods
	
	void Awake() {
        CommonServiceFactory.Register<PlayerInfoManager>(this);
    }

    void Start()
    {
        var gamesManager = CommonServiceFactory.GetService<GamesManager>();
        gamesManager.OnPropertyChanged += (property) =>
        {
            if (LatestPlayerData == null && property == "Games")
            {
                var player = gamesManager.GameSummaries
                    .Where(game => game.LastMoveDate.HasValue)
                    .MaxBy(game => game.LastMoveDate.Value, true);

                // A null result clears LastOpponentAdded, which still raises a change
                // notification.
                if (player == null)
                {
                    LastOpponentAdded = null;
                }
                else
                {
                    LastOpponentAdded = DataTransferObjectShims.GameInfoOpponentToPlayerDto(player);
                }
            }
        };
	}

	#endregion Unity Methods

	#region Public Properties
	
    public string PlayerName
    {
        get { return _userInfo != null ? _userInfo.DisplayName : string.Empty; }
    }
	
    public Sprite SmallProfilePicture
    {
        get {
            // Without a user record, -1 is passed as the user id when choosing the default
            // picture; the medium and large getters do the same.
            int userId = _userInfo != null ? _userInfo.UserId : -1;
            return _profilePictures.SmallProfilePicture != null ? _profilePictures.SmallProfilePicture : CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(userId);
        }
    }

    public Sprite MediumProfilePicture
    {
        get {
            int userId = _userInfo != null ? _userInfo.UserId : -1;
            return _profilePictures.MediumProfilePicture != null ? _profilePictures.MediumProfilePicture : CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(userId);
        }
    }

    public Sprite LargeProfilePicture
    {
        get {
            int userId = _userInfo != null ? _userInfo.UserId : -1;
			return _profilePictures.LargeProfilePicture != null ? _profilePictures.LargeProfilePicture : CommonServiceFactory.GetService<StaticImages>().GetDefaultProfilePicture(userId);
		}
    }
	
    public int BonusRolls
    {
        get { return _userInfo != null ? _userInfo.BonusRollCount : 0; }
    }
	
    public string PlayerEmail
    {
        get { return _userInfo != null ? _userInfo.Email : string.Empty; }
    }
	
    public bool IsPlayerLoaded
    {
        get { return _isPlayerLoaded; }
    }
	
    public UserGetResponse UserInfo
    {
        set
        {
            _userInfo = value;
            // Assigning null still marks the player as loaded, after which the getters return
            // their fallbacks.
            _isPlayerLoaded = true;
        }
    }
	
	// for notifying the view when this value changes
	public PlayerDto LastOpponentAdded 
    {
        get { return _lastOpponentAdded; }
        // Raises the notification on every assignment, even when the same value is set again;
        // LatestPlayerData below raises none.
        set
		{
			_lastOpponentAdded = value;
			RaisePropertyChanged("LastOpponentAdded");
        }
    }
	
	public PlayerDto LatestPlayerData 
    {
		get { return _latestPlayerData; }
		set
		{
			_latestPlayerData = value; 
		}
	}
	#endregion Public Properties
	
	#region Caching Methods

    public string GetPlayerDtoCacheFilename(string id) {
        // For id "42" this yields PlayerId+42-v3.dat inside IOUtility.PersistentDataPath.
        return Path.Combine(IOUtility.PersistentDataPath, "PlayerId+" + id + "-v3.dat");
    }

    public void AddPlayerToCache(PlayerDto player) {
        // The file name comes from UserId.ToString(), so lookups must pass the id in that same
        // string form to find it.
        LocalStorage.SaveObjectAsync(GetPlayerDtoCacheFilename(player.UserId.ToString()), player, null);
    }

    public bool IsPlayerCached(string id) {
        // Checks only that the file exists, without reading or validating its contents.
        return File.Exists(GetPlayerDtoCacheFilename(id));
    }

    public void GetPlayerFromCacheFromId(string id, System.Action<PlayerDto> callback) {
        LocalStorage.GetObjectAsync<PlayerDto>(GetPlayerDtoCacheFilename(id), callback);
    }

	#endregion Caching Methods
}
