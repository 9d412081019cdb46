/*
 * Confirmation popup for unblocking a buddy, kept as one registered instance that callers reuse
 * through the static ShowDialog. ShowDialog stores the OK and Cancel callbacks and the name on
 * that instance and pushes it onto the root view stack. OnOK and OnCancel pop the stack before
 * running the matching callback, if one is set.
 */
using System;
using System.Text;
using UnityEngine;
using RentaFen;
using TorneVik.Common;
using Dice.Client.Modules.Localization;

public class UnblockUserDialogViewModel : ViewModel
{
    private string _buddyName;

    private void OnLoaded()
    {
        CommonServiceFactory.Register(this);

        Views viewservice = CommonServiceFactory.GetService<Views>();
        viewservice.UnblockUserDialog = this;
    }

    public UnblockUserDialogViewModel()
    { }

    public static void ShowDialog(string buddyName, System.Action OnOkCallback, System.Action OnCancelCallback = null)
    {
        // Nothing is shown and no callback runs if OnLoaded has not yet registered the dialog.
        UnblockUserDialogViewModel dialog = CommonServiceFactory.GetService<UnblockUserDialogViewModel>();

        if (dialog != null)
        {
            dialog.OnOkCallback = OnOkCallback;
            // Assigned even when null, so a cancel callback from an earlier showing cannot fire.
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
            // Null until a name is set; a name X gives Unblock X? from the English fallback text.
            if (_buddyName != null)
            {
                return string.Format(LocalizationManager.GetString(
                    "UnblockUser",
                    "Unblock {0}?",
                    "Shown on unblock user popup"),
                    _buddyName);
            }

            return null;
        }
    }
}
