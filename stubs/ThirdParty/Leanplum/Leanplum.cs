// Stand-in for the Leanplum experiments SDK's entry point (LeanplumSDK.Leanplum). There is no experiments
// server here: a start succeeds with every variable at its default, and tracked events and user attributes
// go nowhere. Callbacks come on the next frame through LeanplumUnityHelper, as the SDK's do.
using System;
using System.Collections.Generic;

namespace LeanplumSDK
{
    public static class Leanplum
    {
        public delegate void StartHandler(bool success);

        public delegate void VariablesChangedHandler();

        public static event VariablesChangedHandler VariablesChanged;

        public static event VariablesChangedHandler VariablesChangedAndNoDownloadsPending;

        public static void SetAppVersion(string version)
        {
        }

        public static void SetAppIdForDevelopmentMode(string appId, string accessKey)
        {
        }

        public static void SetAppIdForProductionMode(string appId, string accessKey)
        {
        }

        public static void SetGcmSenderId(string senderId)
        {
        }

        public static void SetDeviceId(string deviceId)
        {
        }

        public static void SetUserId(string userId)
        {
        }

        public static void SetUserAttributes(IDictionary<string, object> attributes)
        {
        }

        public static void Start(string userId, IDictionary<string, object> attributes, StartHandler callback)
        {
            LeanplumUnityHelper.Instance.Enqueue(() =>
            {
                if (callback != null)
                {
                    callback(true);
                }
                RaiseVariablesChanged();
            });
        }

        /// <summary>Nothing to download: the variables (still their defaults) are reported as changed.</summary>
        public static void ForceContentUpdate()
        {
            LeanplumUnityHelper.Instance.Enqueue(RaiseVariablesChanged);
        }

        public static void Track(string eventName, double value, string info)
        {
        }

        public static void Track(string eventName, IDictionary<string, object> parameters)
        {
        }

        private static void RaiseVariablesChanged()
        {
            if (VariablesChanged != null)
            {
                VariablesChanged();
            }
            if (VariablesChangedAndNoDownloadsPending != null)
            {
                VariablesChangedAndNoDownloadsPending();
            }
        }
    }
}
