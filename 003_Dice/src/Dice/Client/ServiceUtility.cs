using System;
using TorneVik.Client.Services;
using TorneVik.Common;

namespace Dice.Client
{
    /// <summary>
    /// Hands a service to a callback as soon as it is registered with CommonServiceFactory: at
    /// once when it already is, otherwise from the framework's main-thread work (ServiceRunner),
    /// looking again each frame ahead of the callbacks posted after the wait began, so that a
    /// service registered in the same Start phase is handed over before a disk or network
    /// callback begun there.
    /// </summary>
    public static class ServiceUtility
    {
        public static void WaitForService<T>(Action<T> handler) where T : class
        {
            var service = CommonServiceFactory.GetService<T>();
            if (service != null)
            {
                handler(service);
                return;
            }
            ServiceRunner.Post(() => WaitForService(handler));
        }
    }
}
