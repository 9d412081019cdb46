/*
 * A confirmation dialog for entering a fast-play tier. OnLoaded registers the instance with
 * CommonServiceFactory and Views. The static ShowConfirmDialog then fills in the tier data and
 * callbacks and pushes the dialog. OK and Cancel both pop the dialog first and then run the stored
 * callback, if any.
 */
using System;
using RentaFen;
using TorneVik.Common;
using TorneVik.Client.Services;
using Dice.Client.Modules.Localization;

public class FastPlayConfirmViewModel : ViewModel {


    SitAndGoTierModel _fastPlay;

    public FastPlayConfirmViewModel() : base() { }




    /// <summary>
    /// ShowConfirmDialog finds the dialog through this registration, so this has to run before the
    /// dialog can be shown.
    /// </summary>
    void OnLoaded(){
        CommonServiceFactory.Register(this);
        CommonServiceFactory.GetService<Views>().FastPlayConfirmDialog = this;
    }

    public static void ShowConfirmDialog(SitAndGoTierModel fastPlayData, Action OnOkCallback, Action OnCancelCallback = null){
        // If the service lookup yields null, the call does nothing and neither callback ever runs.
        FastPlayConfirmViewModel confirmViewModel = CommonServiceFactory.GetService<FastPlayConfirmViewModel>();
        if(confirmViewModel != null){
            // Both callbacks are replaced on every call, so a callback left over from an earlier
            // dialog never fires; cancel defaults to null.
            confirmViewModel.OnOkCallback = OnOkCallback;
            confirmViewModel.OnCancelCallback = OnCancelCallback;
            confirmViewModel.FastPlayData = fastPlayData;
            CommonServiceFactory.GetService<RootViewStack>().Push(confirmViewModel, true, true);
        }
    }

    #region Public API
    public SitAndGoTierModel FastPlayData {
        get {
            return _fastPlay;
        }
        set {
            _fastPlay = value;
            RaisePropertyChanged(null, null);
        }
    }

	public Action OnOkCallback { get; set; }
	public Action OnCancelCallback { get; set; }

    public void OnOK(){
        // The dialog is popped before the callback runs, so anything the callback pushes is not
        // removed by this pop.
        CommonServiceFactory.GetService<RootViewStack>().Pop(null);
        if(OnOkCallback != null){
            OnOkCallback();
        }
    }
    public void OnCancel(){
        CommonServiceFactory.GetService<RootViewStack>().Pop(null);
		if (OnCancelCallback != null) {
			OnCancelCallback();
		}
    }

    public string TournamentBuyIn {
        get {
            if (_fastPlay == null || _fastPlay.TierMetadata == null) {
                return null;
            }
            // For an entry quantity of 50, this gives "Tournament buy-in: 50 " followed by the
            // sprite string for the entry commodity.
            return string.Format(LocalizationManager.GetString("TournamentConfirmationBuyIn", "Tournament buy-in: {0} {1}", "Cost shown on tournament confirmation dialog pop-up")
                                                              , _fastPlay.TierMetadata.EntryCommodityQuantity, CommodityStringHelper.GetSprite(_fastPlay.TierMetadata.EntryCommodityKey));
        }
    }

    public string GrandPrize {
        get {
            if (_fastPlay == null || _fastPlay.TierMetadata == null) {
                return null;
            }
            // Needs at least one rank reward with at least one reward in it; an empty list throws
            // ArgumentOutOfRangeException.
            return string.Format(LocalizationManager.GetString("TournamentConfirmationPrize", "Grand Prize: {0} {1}", "Prize shown on tournament confirmation dialog pop-up"), _fastPlay.TierMetadata.RankRewards[0].Rewards[0].Quantity, CommodityStringHelper.GetSprite(_fastPlay.TierMetadata.RankRewards[0].Rewards[0].CommodityKey));

        }
    }

    #endregion
}
