/*
 * Holds the sprites, ornament colors and ornament positions set in the Inspector. In Awake it
 * registers itself with CommonServiceFactory so other code can fetch it as a service. The indexed
 * getters return a default value instead of throwing when the index is out of range.
 */
using Dice.Client;
using System.Collections.Generic;
using UnityEngine;
using TorneVik.Common;

/// <summary>
/// Manages sprite/color resources needed for the tree climb event
/// </summary>
public class TreeClimbStaticImages : MonoBehaviour
{
	[SerializeField] Sprite _ornament = null;
	[SerializeField] Sprite _ornamentHook = null;
	
	[Header ("Milestone Info")]
	[SerializeField] Sprite _bonusRollFixedRewardSprite = null;
	[SerializeField] Sprite _diamondFixedRewardSprite = null;
	[SerializeField] Sprite _mysteryRewardSprite = null;
	[SerializeField] Sprite _timedRewardSprite = null;

	[Header ("Lobby")]
	[SerializeField] List<Color> _treeClimbOrnamentColors = new List<Color>();
	[SerializeField] List<float> _treeClimbOrnamentPosition = new List<float>();
	
	void Awake()
	{
		CommonServiceFactory.Register<TreeClimbStaticImages>(this);
	}

	public Color GetTreeClimbOrnamentColors(int index)
	{
		if (index < 0 || index >= _treeClimbOrnamentColors.Count)
		{
			// Out of range, including negative, gives an all-zero color, which is fully
			// transparent black.
			return new Color();
		}

		return _treeClimbOrnamentColors[index];
	}

	public int GetTreeClimbOrnamentColorsCount ()
	{
		return _treeClimbOrnamentColors.Count;
	}

	public float GetTreeClimbOrnamentPositions (int index)
	{
		if (index < 0 || index >= _treeClimbOrnamentPosition.Count)
		{
			// Out of range, including negative, gives 0.
			return 0f;
		}

		return _treeClimbOrnamentPosition[index];
	}

	public int GetTreeClimbOrnamentPositionCount ()
	{
		return _treeClimbOrnamentPosition.Count;
	}

	public Sprite Ornament
	{
		get { return _ornament; }
	}

	public Sprite OrnamentHook
	{
		get { return _ornamentHook; }
	}

	public Sprite BonusRollFixedReward
	{
		get { return _bonusRollFixedRewardSprite; }
	}

	public Sprite DiamondFixedReward
	{
		get { return _diamondFixedRewardSprite; }
	}

	public Sprite MysteryReward
	{
		get { return _mysteryRewardSprite; }
	}

	public Sprite TimedReward
	{
		get { return _timedRewardSprite; }
	}
}
