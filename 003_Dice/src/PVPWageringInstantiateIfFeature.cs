/*
 * Adds a configured prefab under this object only after the wagering configuration arrives and
 * reports that wagering is enabled. Awake subscribes to the manager's property changes and asks it
 * for the configuration. The handler waits for the tiers notification, builds the prefab and then
 * unsubscribes, so it runs at most once.
 */
using UnityEngine;
using TorneVik.Common;

public class PVPWageringInstantiateIfFeature : InstantiateIfFeature
{
    /// <summary>
    /// The matching feature entry, whose prefab path and optional child index are used when the
    /// tiers arrive.
    /// </summary>
    InstantiateIfFeature.FeaturePrefabMap _pvpWageringFeature;

    private PVPWageringManager _pvpWageringManager;
    protected override void Awake()
    {
        // If several features are enabled, the last one wins and the handler stays added only once,
        // with a config request for each.
        foreach (var config in Features)
        {
            if (Singleton<TorneVik.Client.Services.FeatureService>.Instance.HasFeature(config.featureName))
            {
                _pvpWageringManager = CommonServiceFactory.GetService<PVPWageringManager>();
                _pvpWageringFeature = config;
                _pvpWageringManager.OnPropertyChanged -= this.InstantiateOnPropertyChanged;
                _pvpWageringManager.OnPropertyChanged += this.InstantiateOnPropertyChanged;
                _pvpWageringManager.RequestConfiguration();
            }
        }
    }

    private void InstantiateOnPropertyChanged(string propertyName)
    {
        // A destroyed Unity object compares equal to null, so a notification that arrives after
        // this component is gone only unsubscribes the handler.
        if (this == null)
        {
            _pvpWageringManager.OnPropertyChanged -= InstantiateOnPropertyChanged;
            return;
        }
        if (propertyName == "WageringTiers")
        {
            if (_pvpWageringManager.IsWageringEnabled)
            {
                // The prefab is loaded from Resources and parented without keeping world position,
                // so it takes this object's local layout.
                GameObject obj = Instantiate(Resources.Load<GameObject>(this._pvpWageringFeature.prefabResourcePath));
                obj.transform.SetParent(this.transform, false);

                if (_pvpWageringFeature.SetChildIndex)
                {
                    obj.transform.SetSiblingIndex(this._pvpWageringFeature.ChildIndex);
                }
            }

            // Unsubscribes whether or not wagering was enabled, so a later tiers notification
            // never builds a second copy.
            _pvpWageringManager.OnPropertyChanged -= InstantiateOnPropertyChanged;
        }
    }
}
