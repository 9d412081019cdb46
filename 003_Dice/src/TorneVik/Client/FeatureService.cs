/*
 * Decides whether features are on from two sources: minimum client versions, checked against the
 * current client version, and a set of names built from SetFeature calls plus the server manifest
 * that RefreshFeatures replaces on each successful reply. A feature with a minimum version is
 * judged only by that version, which is why SetFeature drops the minimum so the name set decides.
 * Until the device reports a valid version or SetVersion runs, the version is null and every
 * version-gated feature is off.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TorneVik.Common;

namespace TorneVik.Client.Services
{
    /// <summary>
    /// Which features are on. A feature given a minimum version (SetFeatureVersions) is on when
    /// the client version reaches it; any other feature is on when the server's manifest
    /// (RefreshFeatures) lists it or SetFeature turned it on.
    /// </summary>
    public class FeatureService
    {
        static readonly Regex VersionPattern = new Regex(@"^\d+(\.\d+){1,3}$");

        readonly Dictionary<string, ClientVersion> _featureVersions = new Dictionary<string, ClientVersion>();
        readonly HashSet<string> _enabled = new HashSet<string>();
        HashSet<string> _serverFeatures = new HashSet<string>();
        ClientVersion _version;

        public static FeatureService Instance
        {
            get { return Singleton<FeatureService>.Instance; }
        }

        /// <summary>The client version starts as the device's app version, when that is a version.</summary>
        public FeatureService()
        {
            if (DeviceInfo.Instance != null && IsValidVersion(DeviceInfo.Instance.Version))
                _version = new ClientVersion(DeviceInfo.Instance.Version);
        }

        public void SetFeatureVersions(Dictionary<string, ClientVersion> featureVersions)
        {
            // Merges rather than replaces: given keys get the new minimum, other keys keep theirs.
            foreach (var pair in featureVersions)
                _featureVersions[pair.Key] = pair.Value;
        }

        public bool HasFeature(string feature)
        {
            ClientVersion minimum;
            if (_featureVersions.TryGetValue(feature, out minimum))
                return _version != null && _version >= minimum;
            return _enabled.Contains(feature) || _serverFeatures.Contains(feature);
        }

        public void SetFeature(string feature)
        {
            _enabled.Add(feature);
            _featureVersions.Remove(feature);
        }

        public bool IsValidVersion(string version)
        {
            if (string.IsNullOrEmpty(version) || !VersionPattern.IsMatch(version))
                return false;
            try
            {
                // The regex already checked the shape; any exception from the constructor still
                // yields false.
                return new ClientVersion(version) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void SetVersion(string version)
        {
            // Unlike the constructor, this runs no IsValidVersion check.
            _version = new ClientVersion(version);
            if (DeviceInfo.Instance != null)
                DeviceInfo.Instance.Version = version;
            DomainEvents.Raise(new VersionUpdatedEvent { Version = _version });
        }

        /// <summary>Reloads the server's feature manifest (GET features).</summary>
        public void RefreshFeatures()
        {
            NetworkService.QueueNetworkRequest(NetworkRequestFactory.Build<FeatureManifestResponse>("features", HttpMethod.GET, null, response =>
            {
                if (response.Error != null || response.Data == null)
                {
                    UnityEngine.Debug.LogWarning("Could not refresh features: " + response.Error);
                    return;
                }
                // Replaces the whole set, so features the server no longer lists turn off; a
                // failed reply returns above and keeps the previous set.
                _serverFeatures = response.Data.Manifest ?? new HashSet<string>();
            }, NetworkRequestPriority.High));
        }
    }
}
