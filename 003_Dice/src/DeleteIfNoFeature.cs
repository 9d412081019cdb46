/*
 * Destroys its own game object on Awake when the feature service reports that the configured
 * feature name is absent.
 */
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

public class DeleteIfNoFeature : MonoBehaviour
{
    [SerializeField]
    private string _featureName;
    
    void Awake()
    {
        if (!Singleton<FeatureService>.Instance.HasFeature(_featureName))
        {
            Destroy(gameObject);
        }
    }
}
