/*
 * CommodityService queues a GET of "commodities", and on success replaces its CommodityManifest
 * with one built from the response. It then reports the outcome to the caller. The manifest copies
 * the server's commodities into its own dictionary and answers lookups by key or by category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorneVik.Common;

namespace TorneVik.Client.Services
{
    /// <summary>The commodities the server defines, by key.</summary>
    public class CommodityManifest<T> where T : CommodityDto
    {
        readonly Dictionary<string, T> _commodities;

        public CommodityManifest(CommodityManifestResponse<T> response)
        {
            // A null response or commodity map gives an empty manifest with a null Version.
            _commodities = response != null && response.AllCommodities != null
                ? new Dictionary<string, T>(response.AllCommodities)
                : new Dictionary<string, T>();
            Version = response != null ? response.Version : null;
        }

        public string Version { get; private set; }

        /// <summary>The commodity, or null when the key is unknown.</summary>
        public T GetCommodity(string key)
        {
            T commodity;
            // The null check is needed because Dictionary.TryGetValue throws on a null key.
            return key != null && _commodities.TryGetValue(key, out commodity) ? commodity : null;
        }

        public IEnumerable<T> GetCommoditiesByCategory(string categoryKey)
        {
            // The filter is lazy and runs again on each enumeration. A null categoryKey matches
            // commodities whose CategoryKey is null.
            return _commodities.Values.Where(c => c.CategoryKey == categoryKey);
        }
    }

    /// <summary>Loads the commodity manifest (GET commodities).</summary>
    public class CommodityService<T> where T : CommodityDto
    {
        public CommodityManifest<T> CommodityManifest { get; private set; }

        public void UpdateCommodities(Action<Error> callback)
        {
            NetworkService.QueueNetworkRequest(NetworkRequestFactory.Build<CommodityManifestResponse<T>>("commodities", HttpMethod.GET, null, response =>
            {
                // On failure the previous manifest stays, and before the first success it is null.
                if (response.Error == null && response.Data != null)
                    CommodityManifest = new CommodityManifest<T>(response.Data);
                if (callback != null)
                    callback(response.Error ?? (response.Data == null ? Errors.General.EntityNotFound : null));
            }, NetworkRequestPriority.Normal));
        }
    }
}
