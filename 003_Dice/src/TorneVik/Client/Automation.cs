using System;
using TorneVik.Common;
using UnityEngine;
using UnityEngine.UI;

namespace TorneVik.Client.Services
{
    /// <summary>Drives the UI from integration tests as a player's tap would.</summary>
    public static class BindingAutomation
    {
        /// <summary>Clicks the Button of the GameObject at the hierarchy path ("Canvas/Dialog/Button").</summary>
        public static void Click(string path)
        {
            var target = GameObject.Find(path);
            var button = target != null ? target.GetComponent<Button>() : null;
            if (button == null)
                throw new InvalidOperationException("No button at " + path);
            button.onClick.Invoke();
        }
    }
}

namespace TorneVik.Client.DeviceCapabilities
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;
    using TorneVik.Client.Services;

    /// <summary>The store's listings (GET store), asked as the game's request factory asks: the request's properties and the version in the query.
    /// The request is queued here; it is returned for reference.</summary>
    public static class AleaServerApiService
    {
        public static NetworkRequest GetStoreListings(string version, StoreListRequest request, Action<Response<StoreResponseDto>> callback)
        {
            var query = new Dictionary<string, string>();
            if (request != null)
            {
                foreach (var property in request.GetType().GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public))
                {
                    var value = property.CanRead ? property.GetValue(request, null) : null;
                    var list = value as IEnumerable<string>;
                    if (list != null)
                        query[property.Name] = string.Join(",", list);
                    else if (value != null)
                        query[property.Name] = Convert.ToString(value, CultureInfo.InvariantCulture);
                }
            }
            query["version"] = version;
            var networkRequest = NetworkRequestFactory.Build("store", HttpMethod.GET, null, callback, NetworkRequestPriority.Low, query);
            NetworkService.QueueNetworkRequest(networkRequest);
            return networkRequest;
        }
    }
}
