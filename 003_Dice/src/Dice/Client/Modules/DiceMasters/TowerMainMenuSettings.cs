/*
 * Builds the main-menu and lobby skin for one tower from its Skin property group: colors, sprite
 * paths and a subtitle text. Get caches one instance per tower id. The sprite getters either load
 * through TextureManager asynchronously or call back at once with null when no path is set. The
 * ColorSettings, ImagePaths and TextSettings sections are each read on their own, so a bad or
 * missing section does not affect the others.
 */
using System;
using System.Collections.Generic;
using Dice.Client.DiceMasters;
using UnityEngine;
using UnityEngine.UI;
using TorneVik.Common;
using TorneVik.Dice.Common;

namespace Dice.Client.Modules.DiceMasters
{
	public class TowerMainMenuSettings
	{
		private const int _rStandard = 230;
		private const int _gStandard = 245;
		private const int _rHighlight = 56;
		private const int _gHighlight = 112;
		private const int _bHighlight = 139;
		private const int _aSubtitle = 160;

        /// <summary>
        /// The title and background-highlight defaults share one opaque highlight RGB. The subtitle
        /// default uses the same RGB with alpha 160.
        /// </summary>
        private static Color _defaultMainMenuTitleColor = new Color32(_rHighlight, _gHighlight, _bHighlight, 255);
		private static Color _defaultMainMenuSubtitleColor = new Color32(_rHighlight, _gHighlight, _bHighlight, _aSubtitle);
		private static Color _defaultMainMenuBackgroundColor = new Color32(250, 235, 215, 255);
		private static Color _defaultMainMenuBackgroundHighlightColor = new Color32(_rHighlight, _gHighlight, _bHighlight, 255);
		
		private string _dmsButtonPath;
		private string _dmsButtonHighlightPath;
		private string _dmsBackgroundPath;
		private string _dmsBackgroundHighlightPath;

		private string _dmsLobbyBackgroundImagePath;
		private string _dmsLobbyBackgroundImageHighlightPath;
		private string _dmsLobbyTitleImagePath;
		private string _dmsLobbySubtitleText;

		/// <summary>
		/// These initializers are the values kept when a section is present but unparsable, because
		/// that branch only logs a warning.
		/// </summary>
		private Color _mainMenuTitleColor = _defaultMainMenuTitleColor;
		private Color _mainMenuSubtitleColor = _defaultMainMenuSubtitleColor;
		private Color _mainMenuBackgroundColor = _defaultMainMenuBackgroundColor;
		private Color _mainMenuBackgroundHighlightColor = _defaultMainMenuBackgroundHighlightColor;
		private Color _dmsLobbySubtitleColor = Color.white;
		
		/// <summary>
		/// For each section: present and parsed means its values are applied; present but not a map
		/// means a warning and the initializer values stay; absent means the defaults are applied.
		/// Without a Skin, the text stays null and the lobby paths keep their null initial values.
		/// </summary>
		public TowerMainMenuSettings(TowerInfoModel tower)
		{
            if (tower.Tower.Skin != null)
            {
				// Empty JSON yields an empty map, so all three sections take their default branch.
				var props = tower.Tower.Skin.Deserialize();
				if (props.ContainsKey("ColorSettings"))
				{
					// A null result is treated as unparsable.
					var colorSettings = JsonUtilities.CoerceMap(props["ColorSettings"]);
					if(colorSettings == null)
						Debug.LogWarning("Failed to parse DMS ColorSettings because we received " + props["ColorSettings"]);
					else
						SetColors(colorSettings);
				}
				else
				{
					SetDefaultColors();
				}

				if (props.ContainsKey("ImagePaths"))
				{
					var imagePaths = JsonUtilities.CoerceMap(props["ImagePaths"]);
	                if(imagePaths == null)
						Debug.LogWarning("Failed to parse DMS ImagePaths because we received " + props["ImagePaths"]);
					else
			            SetImagePaths(imagePaths);
				}
				else
				{
					SetDefaultImagePaths();
				}

				if (props.ContainsKey("TextSettings"))
				{
					var textSettings = JsonUtilities.CoerceMap(props["TextSettings"]);
					if(textSettings == null)
						Debug.LogWarning("Failed to parse DMS TextSettings because we received " + props["TextSettings"]);
					else
						SetText(textSettings);
				}
				else
				{
					SetDefaultText();
				}
            }
            else
            {
				SetDefaultColors();
				SetDefaultImagePaths();
            }
        }

	    /// <summary>
	    /// Static and keyed by tower Id. Only Get adds entries, so a tower's settings are built
	    /// once and later Skin changes are not re-read.
	    /// </summary>
	    private static Dictionary<string, TowerMainMenuSettings> _settingsByTower = new Dictionary<string, TowerMainMenuSettings>();

		/// <summary>
		/// The first call for a tower id constructs and stores the settings; later calls with the
		/// same id return that same instance.
		/// </summary>
		public static TowerMainMenuSettings Get(TowerInfoModel tower)
		{
		    TowerMainMenuSettings output;
		    if (_settingsByTower.TryGetValue(tower.Tower.Id, out output))
		        return output;
		    
		    output = new TowerMainMenuSettings(tower);
		    _settingsByTower[tower.Tower.Id] = output;
		    return output;
		}


		private void SetDefaultColors()
		{
			_mainMenuTitleColor = _defaultMainMenuTitleColor;
			_mainMenuSubtitleColor = _defaultMainMenuSubtitleColor;
			_mainMenuBackgroundColor = _defaultMainMenuBackgroundColor;
			_mainMenuBackgroundHighlightColor = _defaultMainMenuBackgroundHighlightColor;
		}
		
		/// <summary>
		/// Clears only the four main-menu paths; the three lobby paths are left untouched.
		/// </summary>
		private void SetDefaultImagePaths()
		{
			_dmsButtonPath = null;
			_dmsButtonHighlightPath = null;
			_dmsBackgroundPath = null;
			_dmsBackgroundHighlightPath = null;
		}

		/// <summary>
		/// Only the subtitle text; its color is set by SetColors.
		/// </summary>
		private void SetDefaultText()
		{
			_dmsLobbySubtitleText = null;
		}

		public Color MainMenuTitleColor
		{
			get {return _mainMenuTitleColor; }
		}
		
		public Color MainMenuSubtitleColor
		{
			get { return _mainMenuSubtitleColor; }
		}
		
		public Color MainMenuBackgroundColor
		{
			get { return _mainMenuBackgroundColor; }
		}
		
		public Color MainMenuBackgroundHighlightColor
		{
			get { return _mainMenuBackgroundHighlightColor; }
		}
		
		public string DmsLobbySubtitleText
		{
			get { return _dmsLobbySubtitleText; }
		}
		
		public Color DmsLobbySubtitleTextColor
		{
			get { return _dmsLobbySubtitleColor; }
		}


		/// <summary>
		/// With no path, the handler runs synchronously with null. Otherwise it runs whenever
		/// TextureManager delivers the sprite.
		/// </summary>
		public void GetDmsButtonTexture(Action<Sprite> handler)
		{
			if(string.IsNullOrEmpty(_dmsButtonPath))
			{
				handler.Invoke(null);
				return;
			}
			
			CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_dmsButtonPath, tex => handler.Invoke(tex));
		}

		public void GetDmsButtonHighlightTexture(Action<Sprite> handler)
		{
			if(string.IsNullOrEmpty(_dmsButtonHighlightPath))
			{
				handler.Invoke(null);
				return;
			}
			
			CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_dmsButtonHighlightPath, tex => handler.Invoke(tex));
		}
		
		public void GetDmsBackgroundTexture(Action<Sprite> handler)
		{
			if(string.IsNullOrEmpty(_dmsBackgroundPath))
			{
				handler.Invoke(null);
				return;
			}
			
			CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_dmsBackgroundPath, tex => handler.Invoke(tex));
		}
		
		public void GetDmsBackgroundHighlightTexture(Action<Sprite> handler)
		{
			if(string.IsNullOrEmpty(_dmsBackgroundHighlightPath))
			{
				handler.Invoke(null);
				return;
			}
			
			CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_dmsBackgroundHighlightPath, tex => handler.Invoke(tex));
		}

		public void GetDmsLobbyBackgroundImagePathTexture(Action<Sprite> handler)
		{
			if(string.IsNullOrEmpty(_dmsLobbyBackgroundImagePath))
			{
				handler.Invoke(null);
				return;
			}
			
			CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_dmsLobbyBackgroundImagePath, tex => handler.Invoke(tex));
		}

		public void GetDmsLobbyBackgroundImageHighlightPath(Action<Sprite> handler)
		{
			if(string.IsNullOrEmpty(_dmsLobbyBackgroundImageHighlightPath))
			{
				handler.Invoke(null);
				return;
			}
			
			CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_dmsLobbyBackgroundImageHighlightPath, tex => handler.Invoke(tex));
		}

		public void GetDmsLobbyTitleImagePathTexture(Action<Sprite> handler)
		{
			if(string.IsNullOrEmpty(_dmsLobbyTitleImagePath))
			{
				handler.Invoke(null);
				return;
			}
			
			CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_dmsLobbyTitleImagePath, tex => handler.Invoke(tex));
		}


		/// <summary>
		/// A present key passes its string to TryParseHtmlString and ignores the return value, so
		/// the field holds whatever that call writes, for example for a value like "#3870A0". A
		/// missing key restores the default.
		/// </summary>
		private void SetColors(Dictionary<string, string> values)
		{
			string color;
			if(values.TryGetValue("MainMenuTitleColor", out color))
				ColorUtility.TryParseHtmlString(color, out _mainMenuTitleColor);
			else
				_mainMenuTitleColor = _defaultMainMenuTitleColor;

			if(values.TryGetValue("MainMenuSubtitleColor", out color))
				ColorUtility.TryParseHtmlString(color, out _mainMenuSubtitleColor);
			else
				_mainMenuSubtitleColor = _defaultMainMenuSubtitleColor;

			if(values.TryGetValue("MainMenuBackgroundColor", out color))
				ColorUtility.TryParseHtmlString(color, out _mainMenuBackgroundColor);
			else
				_mainMenuBackgroundColor = _defaultMainMenuBackgroundColor;

			if(values.TryGetValue("MainMenuBackgroundHighlightColor", out color))
				ColorUtility.TryParseHtmlString(color, out _mainMenuBackgroundHighlightColor);
			else
				_mainMenuBackgroundHighlightColor = _defaultMainMenuBackgroundHighlightColor;

			// A missing key here falls back to the semi-transparent default subtitle color, not to
			// the white used by the field initializer.
			if(values.TryGetValue("DmsLobbySubtitleColor", out color))
				ColorUtility.TryParseHtmlString(color, out _dmsLobbySubtitleColor);
			else 
				_dmsLobbySubtitleColor = _defaultMainMenuSubtitleColor;
		}
		
		/// <summary>
		/// After this, each missing key leaves its path null, and the matching getter then reports
		/// null.
		/// </summary>
		private void SetImagePaths(Dictionary<string, string> values)
		{
			if (!values.TryGetValue("MainMenuButtonImagePath", out _dmsButtonPath))
				_dmsButtonPath = null;
			if (!values.TryGetValue("MainMenuButtonHighlightImagePath", out _dmsButtonHighlightPath))
				_dmsButtonHighlightPath = null;
			if (!values.TryGetValue("MainMenuBackgroundImagePath", out _dmsBackgroundPath))
				_dmsBackgroundPath = null;
			if (!values.TryGetValue("MainMenuBackgroundImageHighlightPath", out _dmsBackgroundHighlightPath))
				_dmsBackgroundHighlightPath = null;
			if (!values.TryGetValue("DmsLobbyBackgroundImagePath", out _dmsLobbyBackgroundImagePath))
				_dmsLobbyBackgroundImagePath = null;
			if (!values.TryGetValue("DmsLobbyBackgroundImageHighlightPath", out _dmsLobbyBackgroundImageHighlightPath))
				_dmsLobbyBackgroundImageHighlightPath = null;
			if (!values.TryGetValue("DmsLobbyTitleImagePath", out _dmsLobbyTitleImagePath))
				_dmsLobbyTitleImagePath = null;
		}

		/// <summary>
		/// A missing key leaves the subtitle text null.
		/// </summary>
		private void SetText(Dictionary<string, string> values)
		{
			if (!values.TryGetValue("DmsLobbySubtitleText", out _dmsLobbySubtitleText))
				_dmsLobbySubtitleText = null;
		}
	}
}
