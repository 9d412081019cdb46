/*
 * Confirmation popup for blocking a buddy, used as one shared instance that OnLoaded registers
 * with the service factory. The static ShowDialog fetches that instance, stores the caller's OK
 * and Cancel callbacks and the name on it, and pushes it onto the root view stack. OnOK and
 * OnCancel pop the stack first and then run the matching callback, so a callback runs after the
 * dialog is removed.
 */
using System;
using System.Text;
using UnityEngine;
using RentaFen;
using TorneVik.Common;
using Dice.Client.Modules.Localization;

public class BlockUserDialogViewModel : ViewModel
{
    private string _buddyName;

    private void OnLoaded()
    {
        CommonServiceFactory.Register(this);

        Views viewservice = CommonServiceFactory.GetService<Views>();
        viewservice.BlockedUserDialog = this;
    }

    public BlockUserDialogViewModel()
    { }

    public static void ShowDialog(string buddyName, System.Action OnOkCallback, System.Action OnCancelCallback = null)
    {
        // If no instance has been registered, nothing is shown and the callbacks are dropped.
        BlockUserDialogViewModel dialog = CommonServiceFactory.GetService<BlockUserDialogViewModel>();

        if (dialog != null)
        {
            dialog.OnOkCallback = OnOkCallback;
            // Assigned even when omitted, so a cancel callback from an earlier showing cannot run.
            dialog.OnCancelCallback = OnCancelCallback;
            dialog.BuddyName = buddyName;
       
            CommonServiceFactory.GetService<RootViewStack>().Push(dialog, true, true);
        }
    }

    public string BuddyName
    {
        get
        {
            return _buddyName;
        }
        set
        {
            _buddyName = value;
            RaisePropertyChanged(null, null);
        }
    }

    public Action OnOkCallback { get; set; }
    public Action OnCancelCallback { get; set; }

    public void OnOK()
    {
        CommonServiceFactory.GetService<RootViewStack>().Pop(null);

        if (OnOkCallback != null)
        {
            OnOkCallback();
        }
    }

    public void OnCancel()
    {
        CommonServiceFactory.GetService<RootViewStack>().Pop(null);

        if (OnCancelCallback != null)
        {
            OnCancelCallback();
        }
    }

    public string Title
    {
        get
        {
            // Null until a name is set; a name X gives Block X? from the English fallback text.
            if (_buddyName != null)
            {
                return string.Format(LocalizationManager.GetString(
                    "BlockUser",
                    "Block {0}?",
                    "Shown on block user popup"),
                    _buddyName);
            }

            return null;
        }
    }
}
