/*
 * Adds a tree-climb prefab under this object the first time the tree-climb manager reports a
 * CurrentTreeName change during its normal or grace period. Awake subscribes only for enabled
 * features, and the handler then unsubscribes whether or not it spawned anything.
 */
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using Dice.Client;

public class TreeClimbInstantiateIfFeature : InstantiateIfFeature
{
    private TreeClimbManager _treeClimbManager;
    private FeaturePrefabMap _treeClimbFeature;

    protected override void Awake()
    {
        // If more than one listed feature is enabled, the last one checked is the one whose prefab
        // is used.
        foreach (var feature in Features)
        {
            if (Singleton<FeatureService>.Instance.HasFeature(feature.featureName))
            {
                _treeClimbManager = CommonServiceFactory.GetService<TreeClimbManager>();
                _treeClimbFeature = feature;
                _treeClimbManager.OnPropertyChanged += InstantiateOnPropertyChanged;
            }
        }
    }

    void InstantiateOnPropertyChanged(string propertyName)
    {
        if (propertyName == "CurrentTreeName")
        {
            if (_treeClimbManager.IsInNormalPeriod() || _treeClimbManager.IsInGracePeriod())
            {
                var go = (GameObject)GameObject.Instantiate(Resources.Load<GameObject>(_treeClimbFeature.prefabResourcePath));
                go.transform.SetParent(transform, false);
                // The prefab takes the sibling index of the lobby main menu cell when one exists;
                // otherwise it falls back to the configured ChildIndex.
                if (_treeClimbFeature.SetChildIndex)
                {
                    var lobbyMainCell = Object.FindObjectOfType<DMSLobbyMainMenuCellViewModel>();
                    GameObject lobbyMainTable = lobbyMainCell != null ? lobbyMainCell.gameObject : null;
                    go.transform.SetParent(transform, false);
                    if (lobbyMainTable != null)
                    {
                        go.transform.SetSiblingIndex(lobbyMainTable.transform.GetSiblingIndex());
                    }
                    else
                    {
                        go.transform.SetSiblingIndex(_treeClimbFeature.ChildIndex);
                    }
                }
            }

            // Runs even outside both periods, so a notice that arrives then means nothing is ever
            // spawned.
            _treeClimbManager.OnPropertyChanged -= InstantiateOnPropertyChanged;
        }
    }
}
