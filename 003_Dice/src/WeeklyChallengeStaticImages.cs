/*
 * Holds inspector-assigned sprites and position lists for weekly-challenge screens and registers
 * itself with CommonServiceFactory in Awake. Single sprites are exposed as properties. The lists
 * are read by index through getters that return null or 0 for an out-of-range index instead of
 * throwing, and count getters are provided for iteration. Mountain and rainbow tiles each have a
 * separate caret-position list; sky tiles have none.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeeklyChallengeStaticImages : MonoBehaviour {
	#region Private Serialized Fields
	
	[SerializeField]
	private Sprite _mysteryDiceSpriteWithShadow;
	
	[SerializeField]
	private Sprite _mysteryDiceSpriteWithFrame;

    [SerializeField]
    private Sprite _megaBoxSprite;

    [SerializeField]
    private Sprite _milestonePrizeForfeitWithFrame;

    [SerializeField]
    private Sprite _megaBoxCircle;

    [SerializeField]
    private Sprite _giftGameCellBackground;
	#endregion Private Serialized Fields
	
	[Header("Lobby")]
	[SerializeField]
	private List<Sprite> _weeklyChallengeMountainTiles = new List<Sprite>();
	
	[SerializeField]
	private List<Sprite> _weeklyChallengeSkyTiles = new List<Sprite>();
	
	[SerializeField]
	private List<Sprite> _weeklyChallengeRainbowTiles = new List<Sprite>();
	
	/// <summary>
	/// Read by the same index as the mountain tiles, but its length is set separately in the
	/// inspector, so an index that is valid for a tile can still yield 0 here.
	/// </summary>
	[SerializeField]
	private List<float> _weeklyChallengeMountainTilesCaretPosition = new List<float>();
	
	[SerializeField]
	private List<float> _weeklyChallengeRainbowTilesCaretPosition = new List<float>();

    [SerializeField]
    private List<Sprite> _weeklyChallengeRanks = new List<Sprite>();
	
	#region Unity Methods
	
	void Awake() {
		TorneVik.Common.CommonServiceFactory.Register<WeeklyChallengeStaticImages>(this);
	}
	
	#endregion Unity Methods
	
	public Sprite GetWeeklyChallengeMountainTile(int index) {
		
		// With 3 tiles, indexes 0 to 2 return sprites while -1 or 3 return null, so callers must
		// handle null.
		if(index < 0 || index >= _weeklyChallengeMountainTiles.Count) {
			return null;
		}
		return _weeklyChallengeMountainTiles[index];
	}
	
	public int GetWeeklyChallengeMountainTilesCount() {
		return _weeklyChallengeMountainTiles.Count;
	}
	
	
	
	public Sprite GetWeeklyChallengeSkyTile(int index) {
		
		if(index < 0 || index >= _weeklyChallengeSkyTiles.Count) {
			return null;
		}
		return _weeklyChallengeSkyTiles[index];
	}
	
	public int GetWeeklyChallengeSkyTilesCount() {
		return _weeklyChallengeSkyTiles.Count;
	}
	
	
	public Sprite GetWeeklyChallengeRainbowTile(int index) {
		
		if(index < 0 || index >= _weeklyChallengeRainbowTiles.Count) {
			return null;
		}
		return _weeklyChallengeRainbowTiles[index];
	}
	
	public int GetWeeklyChallengeRainbowTilesCount() {
		return _weeklyChallengeRainbowTiles.Count;
	}
	
	
	/// <summary>
	/// Out-of-range indexes return 0, which callers cannot tell apart from a real stored position
	/// of 0.
	/// </summary>
	public float GetWeeklyChallengeMountainTileCaretPosition(int index) {
		if(index < 0 || index >= _weeklyChallengeMountainTilesCaretPosition.Count) {
			return 0;
		}

		return _weeklyChallengeMountainTilesCaretPosition[index];
	}
	
	/// <summary>
	/// Indexed like the rainbow tiles but sized independently, with the same 0 fallback.
	/// </summary>
	public float GetWeeklyChallengeRainbowTileCaretPosition(int index) {
		if(index < 0 || index >= _weeklyChallengeRainbowTilesCaretPosition.Count) {
			return 0;
		}

		return _weeklyChallengeRainbowTilesCaretPosition[index];
	}

    /// <summary>
    /// Follows the same bounds rule as the tile getters; WeeklyChallengeRankCount gives the
    /// exclusive upper bound.
    /// </summary>
    public Sprite GetWeeklyChallengeRank(int index)
    {
        if (index < 0 || index >= _weeklyChallengeRanks.Count)
        {
            return null;
        }
        return _weeklyChallengeRanks[index];
    }

    public int WeeklyChallengeRankCount
    {
        get { return _weeklyChallengeRanks.Count; }
    }

	
	public Sprite MysteryDiceWithShadow {
		get {	
			return _mysteryDiceSpriteWithShadow;	
		}
	}
	
	public Sprite MysteryDiceWithFrame {
		get {	
			return _mysteryDiceSpriteWithFrame;	
		}
	}


    public Sprite Megabox
    {
        get
        {
            return _megaBoxSprite;
        }
    }

    public Sprite MilestonePrizeForfeitWithFrame
    {
        get
        {
            return _milestonePrizeForfeitWithFrame;
        }
    }

    public Sprite MegaBoxCircle
    {
        get
        {
            return _megaBoxCircle;
        }
    }

    public Sprite GiftGameCellBackground
    {
        get
        {
            return _giftGameCellBackground;
        }
    }
}
