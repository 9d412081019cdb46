/*
 * When one of the listed features is enabled, listens to the weekly challenge manager and reacts
 * once. "WeeklyChallengeReady" loads the feature's prefab from Resources and parents it here.
 * "WeeklyChallengeNoChallengeAvailable" hides _wcPositionDriver. Either event removes the handler,
 * so it does not react again.
 */
using UnityEngine;
using TorneVik.Common;
using TorneVik.Client.Services;

public class WeeklyChallengeInstantiateIfFeature : InstantiateIfFeature
{
    WeeklyChallengeManager _wcManager;
    FeaturePrefabMap _wcFeature;

    [SerializeField] GameObject _wcPositionDriver;

    protected override void Awake()
    {
        // If several features are enabled, the last match is the one stored in _wcFeature.
        foreach (var feature in Features)
        {
            if (Singleton<FeatureService>.Instance.HasFeature(feature.featureName))
            {
                _wcManager = CommonServiceFactory.GetService<WeeklyChallengeManager>();

                _wcFeature = feature;
                _wcManager.OnPropertyChanged += InstantiateOnPropertyChanged;
            }
        }
    }

    void InstantiateOnPropertyChanged(string propertyName)
    {
        if (propertyName == "WeeklyChallengeReady")
        {
            var newPrefab = Instantiate(
                Resources.Load<GameObject>(_wcFeature.prefabResourcePath)
                );
            // Passing false keeps the prefab's local position, rotation and scale under the new
            // parent.
            newPrefab.transform.SetParent(this.transform, false);
            if (_wcFeature.SetChildIndex)
            {
                // The sibling index is applied only when the feature map asks for it.
                newPrefab.transform.SetSiblingIndex(_wcFeature.ChildIndex);
            }
            _wcManager.OnPropertyChanged -= InstantiateOnPropertyChanged;
            return;
        }
        else if (propertyName == "WeeklyChallengeNoChallengeAvailable")
        {
            _wcPositionDriver.SetActive(false);
            _wcManager.OnPropertyChanged -= InstantiateOnPropertyChanged;
            return;
        }
    }
}
