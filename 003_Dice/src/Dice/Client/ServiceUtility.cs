using System;
using System.Collections;
using RentaFen;
using TorneVik.Common;

namespace Dice.Client
{
    /// <summary>
    /// Hands a service to a callback as soon as it is registered with CommonServiceFactory: at
    /// once when it already is, otherwise from a coroutine on the MojoApplication that checks once
    /// a frame.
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
            MojoApplication.Instance.StartCoroutine(WaitForServiceRoutine(handler));
        }

        static IEnumerator WaitForServiceRoutine<T>(Action<T> handler) where T : class
        {
            T service;
            while ((service = CommonServiceFactory.GetService<T>()) == null)
            {
                yield return null;
            }
            handler(service);
        }
    }
}
