/*
 * Moves a loaded object under the LoadDestination whose placement tag matches its own, then hides
 * it until it is needed. On Awake it broadcasts OnLoaded through its hierarchy and docks. Unless
 * it is prewarming or set to stay visible, it then deactivates itself and reports its view models
 * to SceneLoader. A prewarmed object stays active for one frame after Start, and only then is it
 * hidden and reported.
 */
using System.Collections;
using System.Collections.Generic;

using RentaFen;

using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;


namespace Dice.Client
{
    public class LoadSource : MonoBehaviour
    {
        /// <summary>
        /// Destroyed only after a successful dock, and then cleared.
        /// </summary>
        public GameObject destroyOnLoadComplete;

        [SerializeField]
        private bool _prewarm;

        [SerializeField]
        [Tooltip("Should this object stay active and visible after being loaded?")]
        private bool _stayVisibleOnLoad;

        [SerializeField]
        private string _placementTag = string.Empty;

        private void Awake()
        {
            // Sent before docking. Receivers are optional, so a child without an OnLoaded method
            // does not raise an error.
            BroadcastMessage("OnLoaded", SendMessageOptions.DontRequireReceiver);

            if (Dock())
            {
                if (destroyOnLoadComplete != null)
                {
                    Destroy(destroyOnLoadComplete);
                    destroyOnLoadComplete = null;
                }
            }
            
            if(!_prewarm && !_stayVisibleOnLoad)
            {
                // The components are collected before deactivation. Each is then handed to
                // SceneLoader, which keeps it only if its scene is marked as loading.
                ViewModel[] vms = GetComponents<RentaFen.ViewModel>();

                gameObject.SetActive(false);

                if(vms != null)
                {
                    foreach(var vm in vms)
                    {
                        CommonServiceFactory.GetService<SceneLoader>().HandleViewModelLoaded(vm);
                    }
                }
            }
        }

        public bool Dock()
        {
            bool result = false;
            // Returns false and leaves the parent unchanged when no destination has this tag.
            LoadDestination parent = LoadDestination.GetParent(_placementTag);
            if (parent != null)
            {
                // Passing false keeps the local position, rotation and scale, so the object is
                // placed relative to its new parent.
                transform.SetParent(parent.transform, false);
                result = true;
            }
            return result;
        }

        private void Start()
        {
            if (_prewarm)
            {
                StartCoroutine(DeactivateNextFrame());
            }
        }

        private IEnumerator DeactivateNextFrame()
        {
            yield return null;

            ViewModel vm = GetComponent<ViewModel>();
            // A view model flagged to stay active is only marked invisible, not deactivated.
            if (vm != null && vm.stayActiveWhenOut == true)
            {
                if (!_stayVisibleOnLoad)
                {
                    vm.IsVisible = false;
                }
            }
            else if (!_stayVisibleOnLoad)
            {
                gameObject.SetActive(false);
            }


            if (vm != null)
            {
                CommonServiceFactory.GetService<SceneLoader>().HandleViewModelLoaded(vm);
            }
        }
    }
}
