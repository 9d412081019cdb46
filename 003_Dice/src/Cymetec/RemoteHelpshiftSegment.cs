/*
 * Fetches a user's segment map as JSON from a remote endpoint, at most about once a day, and
 * caches it in PlayerPrefs. LoadUserSegment either starts an asynchronous load through a temporary
 * GameObject carrying SPRemoteJsonLoader, or re-parses the cached JSON. The load's callback
 * parses, saves and timestamps the result. Parsed pairs accumulate in the dictionary returned by
 * GetUserSegment.
 */
using System;
using System.Globalization;
using Cymetec_SimpleJSON;
using UnityEngine;
using System.Collections.Generic;

namespace Cymetec {
	public class RemoteHelpshiftSegment {
		private Dictionary<string, string> userSegment = new Dictionary<string, string>();
		
		private const string URL_ROOT = "https://segments.example/segments/user";
		private const string LAST_SEGMENT_CHECK = "SP.HS.Segment.Check";
		private const string LAST_SEGMENT_DATA = "SP.HS.Segment.Data";
		private GameObject remoteJsonLoaderObject;

		public RemoteHelpshiftSegment() {

		}

		public void LoadUserSegment(string deviceToken, string apiKey) {
			if (ShouldCallLoad()) {
				string url = string.Format("{0}/{1}/{2}",URL_ROOT,deviceToken, apiKey);
				remoteJsonLoaderObject = new GameObject();
				SPRemoteJsonLoader loader = remoteJsonLoaderObject.AddComponent<SPRemoteJsonLoader>();
				loader.LoadRemoteJson(url, UpdateUserSegment);	
			}
			else {
				SetSavedUserSegment();	
			}
		}
        
        public Dictionary<string, string> GetUserSegment {
			get { return this.userSegment; }
		}

        bool ShouldCallLoad() {
			try {
				if (PlayerPrefs.HasKey(LAST_SEGMENT_CHECK)) {
					// True when the stored UTC check time is over 24 hours old. For example, after
					// a check at 10:00, a call at 10:01 the next day gives a threshold of 10:01
					// the day before, so a load happens. A missing or unparsable value also forces
					// a load.
					return  DateTime.Parse(PlayerPrefs.GetString(LAST_SEGMENT_CHECK), CultureInfo.InvariantCulture) < DateTime.UtcNow.AddHours(-24.0);
				}
				else {
                    return true;
                }        
            }
			catch {
                return true;
			}
		}

		private void SetSavedUserSegment() {
			if (PlayerPrefs.HasKey(LAST_SEGMENT_DATA)) {
				ParseSegment(PlayerPrefs.GetString(LAST_SEGMENT_DATA));
			}
		}

		private void UpdateUserSegment(bool isValid, string jsonData) {
            // An empty-array response keeps the old cached data, but the check time is recorded
            // either way, so a failed load is not retried for 24 hours.
            if (isValid && string.Compare(jsonData,"[]") != 0) {
				ParseSegment(jsonData);
				PlayerPrefs.SetString(LAST_SEGMENT_DATA, jsonData);
				PlayerPrefs.SetString(LAST_SEGMENT_CHECK, DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
			}
			else {
                PlayerPrefs.SetString(LAST_SEGMENT_CHECK, DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
            }
			UnityEngine.Object.Destroy(remoteJsonLoaderObject);
			remoteJsonLoaderObject = null;
		}

		private void ParseSegment(string jsonData) {
			try {
                // Expects an array whose first element holds segments.cymetec as a flat object of
                // string values.
                JSONNode rootNode = JSON.Parse(jsonData)[0];
				JSONNode segmentsNode = rootNode["segments"];
				JSONNode cymetecNode = segmentsNode["cymetec"];
				JSONClass segmentVariable = cymetecNode.AsObject;
				foreach (string key in segmentVariable.Keys) {
					// Add throws on a duplicate key; the catch below silently swallows that and
					// any parse error, keeping whatever pairs were already added.
					userSegment.Add(key, (string)segmentVariable[key]);
				}
			}
			catch {
			}
		}
	}
}
