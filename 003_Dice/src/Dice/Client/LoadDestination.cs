using System.Collections.Generic;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

namespace Dice.Client
{
	public class LoadDestination : MonoBehaviour
	{
		[SerializeField]
		private string _placementTag = string.Empty;

		/// <summary>
		/// Locate a LoadDestination for children to be parented to
		/// Note: If play mode is inactive, we can't cache the destinations so we search for it
		/// </summary>
		/// <param name="placementTag">Placement tag, matching what should be on the LoadSource</param>
		private static Dictionary<string, LoadDestination> _activeOnLoadParents = new Dictionary<string, LoadDestination>();
		/// <summary>
		/// Returns null when no destination has the tag; in edit mode the first match found wins.
		/// </summary>
		public static LoadDestination GetParent(string placementTag)
		{
			LoadDestination result = null;

			if (!Application.isPlaying)
			{
				// Not running, we cannot rely on the cache, so do it the hard way
				LoadDestination[] loadParents = UnityEngine.Object.FindObjectsOfType<LoadDestination>();
				foreach(LoadDestination loadParent in loadParents)
				{
					if (loadParent._placementTag == placementTag)
					{
						result = loadParent;
						break;
					}
				}
			}
			else
			{
				// During play we can use the cache
				_activeOnLoadParents.TryGetValue(placementTag, out result);
			}
			return result;
		}

		private void Awake()
		{
			// The last destination to wake with a tag replaces earlier ones; entries are never
			// removed, so destroyed ones can remain.
			_activeOnLoadParents[_placementTag] = this;
		}
	}
}
