/*
 * Picks an item prefab for each collection element by that element's runtime type. Awake reads the
 * types listed in a SupportedDataTypes attribute on the SetData method of each allowed prefab's
 * view model, and maps each of those types to its prefab. ItemPrefab looks elements up in that map
 * and falls back to itemPrefab when there is no match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace RentaFen
{
	public class MixedCollectionBinding :CollectionBinding
	{
		[Tooltip("The prefabs that will be instantiated for each item in the bound collection, if that type has an appropriate MixedCollectionBindingType attribute.")]
		public GameObject[] allowableItems;

		private Dictionary<Type, GameObject> _itemLookup;

		private void Awake()
		{
			_itemLookup = new Dictionary<Type, GameObject>();
			// If item prefab isn't set, set it to the first one in the allowable items list :D
			if (itemPrefab == null) {
				// First throws if allowableItems is empty.
				itemPrefab = allowableItems.First();
			}

			foreach (var item in allowableItems) {
				var supportedTypes = FindSupportedTypes(item);
				foreach (var supportedType in supportedTypes) {
					// Dictionary.Add throws if two prefabs declare the same type.
					_itemLookup.Add(supportedType, item);
				}
			}
		}

		protected override GameObject ItemPrefab(object val)
		{
			// Short circuit for null values
			if (val == null) {
				return itemPrefab;
			}

			GameObject prefab;
			// Only the exact runtime type matches, so a subclass of a declared type falls back to
			// itemPrefab and logs a warning.
			if (!_itemLookup.TryGetValue(val.GetType(), out prefab)) {
				Debug.LogWarning("CollectionBinding has tried to fetch a prefab for a type it does not support: " + val.GetType().Name);
				return itemPrefab;
			}
			return prefab;
		}

		public static IEnumerable<Type> FindSupportedTypes(UnityEngine.GameObject item)
		{
			if (item == null) {
				return Enumerable.Empty<Type>();
			}

			RentaFen.ViewModel viewModel = item.GetComponentInChildren<ViewModel>(true);
			if (viewModel == null) {
				return Enumerable.Empty<Type>();
			}

			// GetMethod finds only a public SetData and throws if SetData is overloaded.
			MethodInfo setData = viewModel.GetType().GetMethod("SetData");
			if (setData == null) {
				return Enumerable.Empty<Type>();
			}

			var supportedTypes = Attribute.GetCustomAttribute(setData, typeof(SupportedDataTypes)) as SupportedDataTypes;
			if (supportedTypes == null) {
				return Enumerable.Empty<Type>();
			}
			return supportedTypes.bindingTypes.AsEnumerable();
		}
	}
}
