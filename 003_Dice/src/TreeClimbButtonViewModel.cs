/*
 * Drives the tree-climb main-menu button: title, subtitle, time-left text and their colours, all
 * taken from TreeClimbManager. Start registers the button with the manager, caches the current
 * tree name, picks colours from ColorDatabase with fallbacks and subscribes to manager changes.
 * Each time-left notification raises TimeLeft again, may swap the subtitle when the grace state
 * flips, and may switch the time-left colour into warning.
 */
using Dice.Client;
using Dice.Client.Modules.Localization;
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

public class TreeClimbButtonViewModel : ViewModel
{
    private bool IsInGracePeriod { get; set; }

    private void OnLoaded()
    {
        this.TreeClimbSubtitleColor = Color.white;
    }

    protected override void Start()
    {
        base.Start();
        this._treeClimbManager = CommonServiceFactory.GetService<TreeClimbManager>();
        this._treeClimbManager.RegisterMainMenuButton(this);
        // The state is stored inverted so that the first UpdateSubtitle call sees a change and
        // sets _subtitle; until that call Subtitle is null.
        this.IsInGracePeriod = !this._treeClimbManager.IsInGracePeriod();
        this._title = this._treeClimbManager.CurrentTreeName;
        this._timeLeftTextColor = Color.white;
        ColorDatabaseEntry entry = ColorDatabase.Asset.GetEntry("WBThemeColorOffWhite");
        // White stays when the theme entry is missing.
        this._timeLeftTextColor = ((entry == null) ? this._timeLeftTextColor : entry.colorValue);
        this.InitTCManagerPropertyChangedHandler();
        this.UpdateSubtitleColor();
    }

    private void InitTCManagerPropertyChangedHandler()
    {
        this._treeClimbManager.OnPropertyChanged += delegate (string propertyName)
        {
            if (propertyName == "CurrentTreeName")
            {
                // The title is updated but no change is raised for it here.
                this._title = this._treeClimbManager.CurrentTreeName;
            }
            if (propertyName == "TreeClimbTimeLeftUpdate")
            {
                this.RaisePropertyChanged("TimeLeft", this.TimeLeft);
                this.UpdateSubtitle();
                this.UpdateTimeLeftTextColor();
            }
        };
    }

    private void UpdateSubtitle()
    {
        bool inGracePeriod = this._treeClimbManager.IsInGracePeriod();
        // The subtitle changes only when the grace state flips; entering grace swaps it to the
        // "TreeClimbHurryUp" text, and leaving grace swaps it to "DMMainMenuSubtitle".
        if (this.IsInGracePeriod != inGracePeriod)
        {
            this.IsInGracePeriod = inGracePeriod;
            if (inGracePeriod)
            {
                this._subtitle = LocalizationManager.GetString("TreeClimbHurryUp", null, null);
            }
            else
            {
                this._subtitle = LocalizationManager.GetString("DMMainMenuSubtitle", null, null);
            }
            this.RaisePropertyChanged("Subtitle", this.Subtitle);
        }
    }

    private void UpdateSubtitleColor()
    {
        // Yellow is the fallback when the theme entry is missing.
        this.TreeClimbSubtitleColor = Color.yellow;
        ColorDatabaseEntry entry = ColorDatabase.Asset.GetEntry("WBThemeColorDMSMasterCellNextMatchText");
        this.TreeClimbSubtitleColor = ((entry == null) ? this.TreeClimbSubtitleColor : entry.colorValue);
        this.RaisePropertyChanged("TreeClimbSubtitleColor", this.TreeClimbSubtitleColor);
    }

    private void UpdateTimeLeftTextColor()
    {
        // This only switches into the warning colour; nothing in this class switches it back.
        if (this._treeClimbManager.IsInWarningPeriod())
        {
            this._timeLeftTextColor = Color.yellow;
            ColorDatabaseEntry entry = ColorDatabase.Asset.GetEntry("WBThemeColorDMSMasterCellNextMatchText");
            this._timeLeftTextColor = ((entry == null) ? this._timeLeftTextColor : entry.colorValue);
            this.RaisePropertyChanged("TreeClimbTimeLeftTextColor", this.TreeClimbTimeLeftTextColor);
        }
    }

	public string Title
	{
		get
		{
			return this._title;
		}
	}

	public string Subtitle
	{
		get
		{
			return this._subtitle;
		}
	}

	public string TimeLeft
	{
		get
		{
			string result = string.Empty;
			// The grace state chooses the localized template, and the manager's time left fills
			// its first placeholder.
			if (this._treeClimbManager.IsInGracePeriod())
			{
				result = string.Format(LocalizationManager.GetString("TreeClimbGracePeriodEndsIn", null, null), this._treeClimbManager.CurrentTreeClimbTimeLeft);
			}
			else
			{
				result = string.Format(LocalizationManager.GetString("TreeClimbEndsIn", null, null), this._treeClimbManager.CurrentTreeClimbTimeLeft);
			}
			return result;
		}
	}

	public Color TreeClimbTimeLeftTextColor
	{
		get
		{
			return this._timeLeftTextColor;
		}
	}

	public Color TreeClimbSubtitleColor { get; private set; }

    private string _title;

    private string _subtitle;

    private TreeClimbManager _treeClimbManager;

    private Color _timeLeftTextColor;
}
