/*
 * Supplies the text, images and page count for a three-page help carousel that is themed per
 * tower. UpdateTowerData is the entry point: it builds the tower's image paths and text settings,
 * then starts LoadImages. LoadImages resets three per-page flags and an error flag, asks
 * TextureManager for each page sprite, and raises a DMSHelpLoadedEvent after each callback and
 * once more after all requests are issued. IsMenuReady combines those flags. The title and body
 * getters color the tower's text with a theme color that Start reads once.
 */
using Dice.Client;
using Dice.Client.Modules.DiceMasters;
using UnityEngine;
using RentaFen;
using Dice.Client.Modules.Game;
using TorneVik.Client.Services;
using TorneVik.Common;
using TorneVik.Dice.Common;
using UnityEngine.UI;

public class DMSHelpScreenViewModel : HelpScreenViewModel
{

    private TowerSkinImagePaths _imagePaths;
    private TowerSkinTextSettings _textSettings; 
	private TowerInfoModel _tower = null;
    private Color _mainTextColor;
    private bool _hasLoadingError;
    private bool _page1Loaded;
    private bool _page2Loaded;
    private bool _page3Loaded;
    
    public DMSHelpScreenViewModel()
    {
	
    }

    private void OnLoaded()
    {
        CommonServiceFactory.Register(this);
    }

    protected override void Start(){
        base.Start();
        // The color entry can be missing from ColorDatabase, so white is set first as the fallback
        // and is replaced only when the entry exists.
        ColorDatabaseEntry entry = ColorDatabase.Asset.GetEntry("WBThemeColorDarkTextOnLightCell");
        _mainTextColor = Color.white;
        if (entry != null)
        {
            _mainTextColor = entry.colorValue;
        }
    }
	
	/// <summary>
	/// When towerInfo is null, _tower is cleared but the earlier paths and text settings stay in
	/// place and no change is raised. A non-null tower rebuilds both settings objects before the
	/// images load, so any later callback sees this tower's paths.
	/// </summary>
	public void UpdateTowerData(TowerInfoModel towerInfo)
	{
		_tower = towerInfo;
		if(_tower != null){
		    _imagePaths = new TowerSkinImagePaths(_tower);
		    _textSettings = new TowerSkinTextSettings(_tower);
            if (_imagePaths != null)
            {
                LoadImages();
            }
            // This argument-less notification follows the new text settings, so the Page*Title,
            // Page*Body and PagesInFtue getters return this tower's text when they are next read.
            RaisePropertyChanged();
		}
	}

    private Sprite _page1Image;
    private Sprite _page2Image;
    private Sprite _page3Image;

    /// <summary>
    /// True only when all three page flags are set and no error was recorded. Page 1 is the only
    /// page whose missing path or failed load sets the error. A missing path for page 2 or 3 counts
    /// as loaded, and a null sprite for those pages still sets its flag.
    /// </summary>
    public bool IsMenuReady
    {
        get
        {
            return _page1Loaded && _page2Loaded && _page3Loaded && !_hasLoadingError;
        }
    }
    
    /// <summary>
    /// Requires _imagePaths and _tower to be set, because the warnings read _tower.Tower.Name. The
    /// flags are reset first so that readiness from a previous tower cannot carry over.
    /// </summary>
    private void LoadImages()
    {
        _hasLoadingError = false;
        _page1Loaded = false;
        _page2Loaded = false;
        _page3Loaded = false;
        if (!string.IsNullOrEmpty(_imagePaths.FtuePage1ImagePath))
        {
            CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_imagePaths.FtuePage1ImagePath, texture =>
            {
                _page1Loaded = true;
                if (texture != null)
                {
                    Page1Image = texture;
                }
                else
                {
                    Debug.LogWarning("Failed to load page 1 image for DMS Help on tower: " + _tower.Tower.Name);
                    _hasLoadingError = true;
                }
                DomainEvents.Raise(new DMSHelpLoadedEvent(){IsMenuReady = IsMenuReady});
            });
        }
        else
        {
            // With no page-1 path, no callback is scheduled for that page, so _page1Loaded stays
            // false. IsMenuReady then remains false until LoadImages runs again.
            Debug.LogWarning("No image was found for DMS Help slides page 1 on tower: " + _tower.Tower.Name);
            _hasLoadingError = true;
        }
        if (!string.IsNullOrEmpty(_imagePaths.FtuePage2ImagePath))
        {
            CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_imagePaths.FtuePage2ImagePath, texture =>
            {
                _page2Loaded = true;
                if (texture != null)
                {
                    Page2Image = texture;
                }
                DomainEvents.Raise(new DMSHelpLoadedEvent(){IsMenuReady = IsMenuReady});
            });
        }
        else
        {
            _page2Loaded = true;
        }
        if (!string.IsNullOrEmpty(_imagePaths.FtuePage3ImagePath))
        {
            CommonServiceFactory.GetService<TextureManager>().GetSpriteAsync(_imagePaths.FtuePage3ImagePath, texture =>
            {
                _page3Loaded = true;
                if (texture != null)
                {
                    Page3Image = texture;
                }
                DomainEvents.Raise(new DMSHelpLoadedEvent(){IsMenuReady = IsMenuReady});
            });
        }
        else
        {
            _page3Loaded = true;
        }
        // This raise covers the case where no callback fires at all, for example when page 1 has
        // no path. Listeners still receive a not-ready result.
        DomainEvents.Raise(new DMSHelpLoadedEvent(){IsMenuReady = IsMenuReady});
    }
    
    /// <summary>
    /// The setter raises the change with the stored sprite. The load callback therefore updates any
    /// binding as soon as the sprite arrives.
    /// </summary>
    public Sprite Page1Image
    {
        get { return _page1Image; }
        set
        {
            _page1Image = value;
            RaisePropertyChanged("Page1Image", Page1Image);
        }
    }

    /// <summary>
    /// Returns an empty string until UpdateTowerData has received a non-null tower. After that, the
    /// text is wrapped in _mainTextColor through CommodityStringHelper. The other five text getters
    /// follow the same pattern.
    /// </summary>
    public string Page1Title
    {
        get
        {
            if (_textSettings != null)
            {
                return CommodityStringHelper.ColorString(_textSettings.FtuePage1TitleText, _mainTextColor);
            }
            return string.Empty;
        }
    }

    public string Page1Body
    {
        get
        {
            if (_textSettings != null)
            {
                return CommodityStringHelper.ColorString(_textSettings.FtuePage1BodyText, _mainTextColor);
            }
            return string.Empty;
        }
    }

    public Sprite Page2Image
    {
        get { return _page2Image; }
        set
        {
            _page2Image = value;
            RaisePropertyChanged("Page2Image", Page2Image);
        }
    }
    
    public string Page2Title
    {
        get
        {
            if (_textSettings != null)
            {
                return CommodityStringHelper.ColorString(_textSettings.FtuePage2TitleText, _mainTextColor);
            }
            return string.Empty;
        }
    }
    
    public string Page2Body
    {
        get
        {
            if (_textSettings != null)
            {
                return CommodityStringHelper.ColorString(_textSettings.FtuePage2BodyText, _mainTextColor);
            }
            return string.Empty;
        }
    }

    public Sprite Page3Image
    {
        get { return _page3Image; }
        set
        {
            _page3Image = value;
            RaisePropertyChanged("Page3Image", Page3Image);
        }
    }
    
    public string Page3Title
    {
        get
        {
            if (_textSettings != null)
            {
                return CommodityStringHelper.ColorString(_textSettings.FtuePage3TitleText, _mainTextColor);
            }
            return string.Empty;
        }
    }
    
    public string Page3Body
    {
        get
        {
            if (_textSettings != null)
            {
                return CommodityStringHelper.ColorString(_textSettings.FtuePage3BodyText, _mainTextColor);
            }
            return string.Empty;
        }
    }
    /// <summary>
    /// Returns 0 before any text settings exist. After that, the count comes from the tower's text
    /// settings.
    /// </summary>
    public int PagesInFtue {
        get{
            if(_textSettings != null){
                return _textSettings.PagesInFtue;
            }
            return 0;
        }
    }
}
