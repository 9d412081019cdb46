/*
 * On Awake, checks each configured feature against the feature service. For each feature the user
 * has, it loads the prefab from Resources, instantiates it, parents it under this object, and
 * optionally moves it to a fixed sibling index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;


/// <summary>
/// Instantiates the configured prefabs under this object for each feature the user has (per their feature list).
/// </summary>

public class InstantiateIfFeature : MonoBehaviour
{
    [SerializeField]
    private List<FeaturePrefabMap> _features = new List<FeaturePrefabMap>();
    
    public List<FeaturePrefabMap> Features
    {
        get { return _features; }
    }
	

	/// <summary>
	/// Virtual, so subclasses can extend it; an override must call the base method to keep the
	/// instantiation.
	/// </summary>
	protected virtual void Awake()
	{
        foreach (FeaturePrefabMap fpm in _features)
        {
            if (Singleton<FeatureService>.Instance.HasFeature(fpm.featureName))
            {
                // The path is relative to a Resources folder. Passing false to SetParent keeps the
                // prefab's local layout under this object.
                GameObject prefab = (GameObject)Instantiate(Resources.Load<GameObject>(fpm.prefabResourcePath));
                prefab.transform.SetParent(this.transform, false);

                if (fpm.SetChildIndex)
                {
                    // Entries are applied in list order, so an entry handled later may change the
                    // index of one placed earlier.
                    prefab.transform.SetSiblingIndex(fpm.ChildIndex);
                }
            }
        }
	}

    [Serializable]
    public class FeaturePrefabMap
    {
        public string featureName;
        public string prefabResourcePath;
        public bool SetChildIndex = false;
        public int ChildIndex = 0;
    }
}
