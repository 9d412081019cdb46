using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RentaFen
{
    /// <summary>A binding that operates on a collection and can instantiate a prefab for each item</summary>
    public partial class CollectionBinding : PropertyBinding
    {
        [Tooltip("The prefab that will be instantiated for each item in the bound collection")]
        public GameObject itemPrefab;

        [Tooltip("When items are removed from the collection, should they segue away with animation or simply disappear?")]
        public bool segueObsoleteItems;

        [Tooltip("When items are added to the collection, should they segue in with animation or simply appear?")]
        public bool segueNewItems;

        [Tooltip("If using segue new items, should this only apply to items added after the initial load?")]
        public bool segueNewItemsOnlyAddedLater;

        [Tooltip("Should only the 1st item in the collection initially be an active GameObject, with all others initially inactive?")]
        public bool onlyFirstActive;

        [Tooltip("When instantiating new items, should they be inserted just before the last child? This is useful for inserting between static spacers, for example.")]
        public bool insertNewItemsBeforeEnd;

        [Tooltip("If instantiated children have binding tags, set them to their index within the collection?")]
        public bool setChildBindingTags;

        [Tooltip("When new items are received from a ViewModel, spread their creation out across multiple frames by, at most, this amount per frame")]
        public int maxItemsToInstantiatePerFrame;

        protected IEqualityComparer<object> itemsComparer;
        protected bool hasSoughtItemsComparer;

        protected Dictionary<object, GameObject> items = new Dictionary<object, GameObject>();
        protected List<object> obsoleteKeys = new List<object>();
        protected List<GameObject> obsoleteItems = new List<GameObject>();

        // A collection of items that were received while we were disabled. When we are reactivated, we'll
        // handle any pending new values.
        protected IEnumerable _pendingValue;

        // Track whether Start has run
        protected bool _hasStarted;

        // Track whether we are currently handling a new value
        protected bool _isHandlingNewValue;

        // Track if we're binding for the first time
        protected bool isFirstBind = true;

        #region Behaviors

        protected override void Start()
        {
            base.Start();

            // Subclasses may return a prefab per item, so this only checks the default with no
            // value.
            if (ItemPrefab() == null)
            {
                Debug.LogWarning("CollectionBinding has no itemPrefab assigned so it won't do anything", this);
            }

            // This must be set before servicing pending data, so OnEnable knows Start has run.
            _hasStarted = true;

            ServicePendingData();
        }

        protected virtual void OnEnable()
        {
            // Before Start has run, pending data is left for Start to handle. Otherwise OnEnable,
            // which runs first, would service it early.
            if (_hasStarted)
            {
                ServicePendingData();
            }
        }

        void OnDisable()
        {
            // Disabling stops the running coroutines, so the in-progress flag is cleared to avoid
            // blocking the next value.
            _isHandlingNewValue = false;
        }

        #endregion

        /// <summary>Return the GameObject that should be instantiated per item</summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Necessary for subclass override")]
        protected virtual GameObject ItemPrefab(object val = null)
        {
            return itemPrefab;
        }

        protected IEnumerator DestroyAfterTransition(ViewModel vm)
        {
            // Ensure we wait until the next frame at least, because this coroutine is expected to be started before the segue begins
            yield return null;
            while (vm.IsTransitioning)
            {
                yield return null;
            }

            // This extra frame is needed because IsTransitioning may still be false on the frame
            // the segue starts.
            yield return null;
            vm.DestroyGameObject();
        }

        protected override void ReceiveValue(object val)
        {
            IEnumerable enumerable = val as IEnumerable;
            if (enumerable == null)
            {
                // Null and non-enumerable values are ignored. They do not clear the existing
                // items.
                Debug.LogWarning("CollectionBinding is bound to a property that isn't enumerable and will be ignored", this);
            }
            else if (isActiveAndEnabled)
            {
                // Handle the new data asynchronously
                StartCoroutine(HandleNewValue(enumerable));
            }
            else
            {
                // Save the value for handling when our OnEnable() is called
                _pendingValue = enumerable;
            }
        }

        /// <summary>Handle any value that was received while this binding was disabled</summary>
        protected virtual void ServicePendingData()
        {
            // If we have any pending data, *now* is the time to handle it.
            if (_pendingValue != null)
            {
                // Kick off a coroutine to handle the new data
                StartCoroutine(HandleNewValue(_pendingValue));
                // This is cleared right after starting, so a later value received while disabled
                // is not lost.
                _pendingValue = null;
            }
        }
    }
}
