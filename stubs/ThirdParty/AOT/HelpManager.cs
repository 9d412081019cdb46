// Stand-in for the help desk wrapper the platform SDK keeps in the AOT namespace (AOT.HelpManager), which
// hands the game's help calls to the Helpshift SDK. There is no help desk here: the calls do nothing, and
// help data from a notification is only kept.
using System.Collections.Generic;

namespace AOT
{
    public class HelpManager
    {
        /// <param name="platform">The platform SDK object that owns this manager.</param>
        /// <param name="config">The platform SDK's configuration.</param>
        public HelpManager(object platform, object config)
        {
        }

        /// <summary>Data of a help notification that opened the app, kept for InvokeHelpFromNotification.</summary>
        public Dictionary<string, object> PendingHelpData { get; set; }

        public void Initialize()
        {
        }

        public void SetDeviceToken(string deviceToken)
        {
        }

        public void SetUserInfo(string name, string email)
        {
        }

        public void InvokeHelpFromNotification()
        {
            PendingHelpData = null;
        }

        public void UpdateHelpNotificationCount()
        {
        }

        public void ShowHelp()
        {
        }

        public void ShowFAQ(string faqId)
        {
        }

        public void ShowFAQSection(string sectionFaqId)
        {
        }

        public void UpdateHelpshiftMetadata()
        {
        }

        public void AddCustomHelpTag(string tag)
        {
        }

        public void RemoveCustomHelpTag(string tag)
        {
        }

        public void AddCustomHelpMetadata(string key, string value)
        {
        }

        public void RemoveCustomHelpMetadata(string key)
        {
        }
    }
}
