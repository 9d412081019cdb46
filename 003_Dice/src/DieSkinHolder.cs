/*
 * Maps die faces 1 to 6 to sprites, each in a normal and a held version, so a die view can fetch
 * the picture for a roll by its number. SetSkin replaces all twelve sprites at once from one
 * array. Because the class is serializable, the getters return whatever was assigned last, whether
 * by SetSkin or in the inspector.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
[Serializable]
public class DieSkinHolder  {

	public Sprite oneSide;
	public Sprite twoSide;
	public Sprite threeSide;
	public Sprite fourSide;
	public Sprite fiveSide;
	public Sprite sixSide;
	public Sprite oneSideHeld;
	public Sprite twoSideHeld;
	public Sprite threeSideHeld;
	public Sprite fourSideHeld;
	public Sprite fiveSideHeld;
	public Sprite sixSideHeld;

    /// <summary>
    /// Any roll outside 1 to 6, such as 0 or 7, falls to the default branch and returns null
    /// instead of throwing. GetHeldDieTexture follows the same rule.
    /// </summary>
    public Sprite GetDieTexture(int roll)
    {                
        switch (roll) {
            case 1:
                return oneSide;
            case 2:
                return twoSide;
            case 3:
                return threeSide;
            case 4:
                return fourSide;
            case 5:
                return fiveSide;
            case 6:
                return sixSide;
            default:
                return null;
        }
    }

    public Sprite GetHeldDieTexture(int roll)
    {        
        switch (roll) {
            case 1:
                return oneSideHeld;
            case 2:
                return twoSideHeld;
            case 3:
                return threeSideHeld;
            case 4:
                return fourSideHeld;
            case 5:
                return fiveSideHeld;
            case 6:
                return sixSideHeld;
            default:
                return null;
        }        
    }

    /// <summary>
    /// Indexes 0 to 5 are faces one to six and 6 to 11 are their held versions, so textures[8]
    /// becomes threeSideHeld. An array with fewer than twelve entries throws
    /// IndexOutOfRangeException after the earlier fields have already been overwritten.
    /// </summary>
    public void SetSkin(Sprite[] textures) {
		oneSide = textures[0];
		twoSide = textures[1];
		threeSide = textures[2];
		fourSide = textures[3];
		fiveSide = textures[4];
		sixSide = textures[5];
		oneSideHeld = textures[6];
		twoSideHeld = textures[7];
		threeSideHeld = textures[8];
		fourSideHeld = textures[9];
		fiveSideHeld = textures[10];
		sixSideHeld = textures[11];
    }

} // end class DieSkinHolder
