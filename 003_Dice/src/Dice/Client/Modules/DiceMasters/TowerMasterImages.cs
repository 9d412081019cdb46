/*
 * Holds a master's avatar sprites and three theme colors. The colors are parsed from the master's
 * ThemeSettings, which comes either from the tower's status position through Tower or directly
 * through MasterChallenge. LockedMasterAvatar falls back to the normal avatar. A master without
 * ThemeSettings leaves the colors at their previous values.
 */
using Dice.Client.DiceMasters;
using UnityEngine;
using TorneVik.Common;
using TorneVik.Dice.Common;

namespace Dice.Client.Modules.DiceMasters
{
	public class TowerMasterImages
	{
		private Color _masterBottomColor;
		private Color _masterTopColor;
		private Color _masterStrokeColor;

		public Sprite _masterAvatar;
		public Sprite _lockedMasterAvatar; // If this is not set, then we default to using _masterAvatar.

		public TowerMasterImages()
		{
		}

		/// <summary>
		/// Reads the master at the status tier and master index, so Status must be set and both
		/// indexes must be in range. A null tower is ignored.
		/// </summary>
		public TowerInfoModel Tower
		{
			set
			{
				if(value == null)
					return;

				int ti = value.Status.TierIndex;
				int mi = value.Status.MasterChallengeIndex;

				if(value.Tower.Tiers[ti].MasterChallenges[mi].Master.ThemeSettings != null)
				{
					SetMasterColors(value.Tower.Tiers[ti].MasterChallenges[mi].Master.ThemeSettings.BackgroundStrokeColor,
					                value.Tower.Tiers[ti].MasterChallenges[mi].Master.ThemeSettings.BackgroundBottomColor,
				                    value.Tower.Tiers[ti].MasterChallenges[mi].Master.ThemeSettings.BackgroundTopColor);
				}
			}
		}

		public MasterChallengeModel MasterChallenge
		{
			set
			{
				if(value == null)
					return;

				if(value.Master.ThemeSettings != null)
				{
					SetMasterColors(value.Master.ThemeSettings.BackgroundStrokeColor,
					                value.Master.ThemeSettings.BackgroundBottomColor,
				                    value.Master.ThemeSettings.BackgroundTopColor);
				}
			}
		}

		public Sprite MasterAvatar
		{
		    get
		    {
		        return _masterAvatar;
		    }
		    set
		    {
		        _masterAvatar = value;
		    }
		}

		/// <summary>
		/// Returns the locked sprite when one is set, otherwise the normal avatar.
		/// </summary>
		public Sprite LockedMasterAvatar
		{
			get
			{
				if(_lockedMasterAvatar != null)
					return _lockedMasterAvatar;

				return _masterAvatar;
			}
			set
			{
			    _lockedMasterAvatar = value;
			}
		}

		public Color MasterBottomColor
		{
		    get { return _masterBottomColor; }
		}

		public Color MasterTopColor
		{
		    get { return _masterTopColor; }
		}

		public Color MasterStrokeColor
		{
		    get { return _masterStrokeColor; }
		}
		
		
		/// <summary>
		/// Arguments are stroke, bottom, top in that order. Parse results are ignored, so each
		/// field holds whatever the parse writes.
		/// </summary>
		private void SetMasterColors(string s1, string s2, string s3)
		{
			ColorUtility.TryParseHtmlString(s1, out _masterStrokeColor);
			ColorUtility.TryParseHtmlString(s2, out _masterBottomColor);
			ColorUtility.TryParseHtmlString(s3, out _masterTopColor);
		}
	}
}
