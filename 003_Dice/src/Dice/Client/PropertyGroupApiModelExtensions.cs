/*
 * Parses a property group's JSON into a string-keyed map. Null or empty JSON returns one shared
 * static empty dictionary, so anything added to it would appear in later results.
 */
using System.Collections.Generic;
using Dice.Client.DiceMasters;
using Newtonsoft.Json;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

namespace Dice.Client{
	public static class PropertyGroupApiModelExtensions{
		static Dictionary<string, object> _empty = new Dictionary<string, object>();

		public static Dictionary<string, object> Deserialize(this PropertyGroupApiModel model){
			if(string.IsNullOrEmpty(model.PropertiesJson))
				return _empty;
			return JsonConvert.DeserializeObject<Dictionary<string, object>>(model.PropertiesJson);
		}
	}
}
