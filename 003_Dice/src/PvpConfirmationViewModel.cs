/*
 * Confirmation dialog shown before starting a new game with a named user. The instance registers
 * itself in Views when loaded. The static Show reuses it, sets the username and callback,
 * refreshes bindings and pushes it. OK pops the dialog and then runs the callback, while Cancel
 * only pops it.
 */
using System;
using Dice.Client.Modules.Localization;
using UnityEngine;
using TorneVik.Common;

public class PvpConfirmationViewModel : RentaFen.ViewModel
{
    public PvpConfirmationViewModel() : base() {}

    protected virtual void OnLoaded()
    {
        CommonServiceFactory.GetService<Views>().PvpConfirmationViewModel = this;
    }

    public static void Show(string username, Action OnOkCallback)
    {
        PvpConfirmationViewModel vm = CommonServiceFactory.GetService<Views>().PvpConfirmationViewModel;
        // With no registered instance the call does nothing, and the callback never runs.
        if (vm != null)
        {
            vm.OnOkCallback = OnOkCallback;
            vm.Username = username;
            vm.RaiseAllPropertiesChanged();

            CommonServiceFactory.GetService<RootViewStack>().Push(vm);
        }
    }

    public Action OnOkCallback { get; set; }

    public string Username { get; set; }

    public string ChallengeText
    {
        // The template's ~ marks where LeanFormat places Username.
        get {return LocalizationManager.GetString("UsernameSearchConfirmDialogMessagev2", "Would you like to start a new game with ~?", "Shown as the message of the confirm dialog to accept a match").LeanFormat(Username);}
    }

    public void OnOk()
    {
        // The dialog is popped before the callback runs, so the callback sees the stack without
        // it.
        CommonServiceFactory.GetService<RootViewStack>().Pop();
        if(OnOkCallback != null)
        {
            OnOkCallback();
        }
    }

    public void OnCancel()
    {
        CommonServiceFactory.GetService<RootViewStack>().Pop();
    }
}
