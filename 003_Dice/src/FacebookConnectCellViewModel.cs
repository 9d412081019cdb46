/*
 * Backs the Facebook connect cell: it exposes whether the account is connected and whether the UI
 * language is English, and LoginFacebook starts a connect whose completion callback re-raises the
 * connected flag.
 */
using Facebook.Unity;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using Dice.Client;
using Dice.Client.Modules.Localization;
using RentaFen;


    public class FacebookConnectCellViewModel : ViewModel
    {
        public FacebookConnectCellViewModel()
		{
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Raised on every enable so the binding shows the connection state at the time the
            // cell appears.
            RaisePropertyChanged("IsFacebookConnected", IsFacebookConnected);
        }

        public bool IsFacebookConnected
        {
            get
            {
                return CommonServiceFactory.GetService<FacebookManager>().IsConnected;
            }
        }

        public bool LanguageIsEnglish
        {
            get
            {
                // Compares the language code with exactly "en".
                return LocalizationManager.CurrentLanguageCode == "en";
            }
        }


        public void LoginFacebook()
        {
            CommonServiceFactory.GetService<FacebookManager>().ConnectCurrentAccount(true, null, null, () =>
            {
                RaisePropertyChanged("IsFacebookConnected", IsFacebookConnected);
            });
        }
    }
