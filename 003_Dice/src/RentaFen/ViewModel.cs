using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using TorneVik.Common;
using TorneVik.Client.Services;
using Dice.Client;
using Opencoding.CommandHandlerSystem;

namespace RentaFen
{
    /// <summary>
    /// Manages some adaptive behavior for panels, including copying data into 
    /// the corresponding views.
    /// </summary>
    public class ViewModel : MonoBehaviour
    {
        /// <summary>
        /// Occurs when [on state activation changed].
        /// </summary>
        public event Action<ViewModel, string, bool> OnStateActivationChanged;
        /// <summary>
        /// Occurs when [will transition in].
        /// </summary>
        public event Action WillTransitionIn;

        /// <summary>
        /// Occurs when [will transition out].
        /// </summary>
        public event Action WillTransitionOut;

        /// <summary>
        /// Register to propery changed event.
        /// </summary>
        /// <param name="listener">Listener.</param>
        public void AddOnPropertyChangedListener(Action<string, object> listener)
        {
            this.propertyChangedListeners.Add(listener);
        }

        /// <summary>
        /// Removes the on property changed listener.
        /// </summary>
        /// <param name="listener">Listener.</param>
        public void RemoveOnPropertyChangedListener(Action<string, object> listener)
        {
            this.propertyChangedListeners.Remove(listener);
        }

        /// <summary>
        /// Adds the listener.
        /// </summary>
        /// <param name="listener">Listener.</param>
        public void AddListener(IViewModelListener listener)
        {
            if (listeners == null)
                listeners = new HashSet<IViewModelListener>();
            listeners.Add(listener);
        }

        /// <summary>
        /// Should this view be automatically activated and deactivated based on its implementation of the ShouldBeActive() method?
        /// </summary>
        [Tooltip("Should this view be automatically activated and deactivated based on its implementation of the ShouldBeActive() method?")]
        public bool managedActivation;

        /// <summary>
        /// Should any attached segue be played immediately when this view becomes active?
        /// </summary>
        [Tooltip("Should any attached segue be played immediately when this view becomes active?")]
        public bool segueOnEnable;

        /// <summary>
        /// If the visuals of the view fall outside of the screen, should we clamp this entire view to the nearest screen edges?
        /// </summary>
        [Tooltip("If the visuals of the view fall outside of the screen, should we clamp this entire view to the nearest screen edges?")]
        public bool clampToScreenEdges;

        /// <summary>
        /// Should this view be culled when it is entirely outside of the bounds of a RectTransform? 
        /// When this is specified, a boolean property called 'IsCulled` will be raised that you can bind with in your view objects. This
        /// property will change whenever this view's rectangle moves into or out of the specified RectTransform
        /// </summary>
        [Tooltip("Should this view be culled when it is entirely outside of the bounds of a RectTransform? When this is specified, a boolean property called 'IsCulled` will be raised that you can bind with in your view objects. This property will change whenever this view's rectangle moves into or out of the specified RectTransform")]
        public RectTransform cullAgainst;

        /// <summary>
        /// If checked, then automatically set cullAgainst to the nearest 2D Rect Mask parent in the hierarchy, if any
        /// </summary>
        [Tooltip("If checked, then automatically set cullAgainst to the nearest 2D Rect Mask parent in the hierarchy, if any")]
        public bool findCullAgainstMask;

        public bool stayActiveWhenOut;

        [Header("Position Over World Object")]
        /// <summary>
        /// GameObject in the world that this view should be dynamically positioned over; leave blank to disable this feature
        /// </summary>
        [Tooltip("GameObject in the world that this view should be dynamically positioned over; leave blank to disable this feature")]
        public GameObject positionOverObject;

        /// <summary>
        /// Which camera to use to decide 'where' the target object is on the screen for positioning this view; leave blank to use the main camera
        /// </summary>
        [Tooltip("Which camera to use to decide 'where' the target object is on the screen for positioning this view; leave blank to use the main camera")]
        public Camera positionOverCamera;

        /// <summary>
        /// A fixed offset from the target object's position in Canvas coordinates
        /// </summary>
        [Tooltip("A fixed offset from the target object's position in Canvas coordinates")]
        public Vector2 positionOverCanvasOffset;

        /// <summary>
        /// A fixed offset from the target object's position in world coordinates
        /// </summary>
        [Tooltip("A fixed offset from the target object's position in world coordinates")]
        public Vector3 positionOverWorldOffset;

        /// <summary>
        /// Should this view only be active when a parent ViewModel is in one of the specified states? Leave empty to disable this feature.
        /// </summary>
        [Tooltip("Should this view only be active when a parent ViewModel is in one of the specified states? Leave empty to disable this feature.")]
        public string[] activateStates;

        /// <summary>
        /// When transitioning IN, should this ViewModel wait for this list of objects to be inactive before beginning its transition?
        /// </summary>
        [Tooltip("When transitioning IN, should this ViewModel wait for this list of objects to be inactive before beginning its transition?")]
        public GameObject[] activateOnlyAfter;

        /// <summary>
        /// After transitioning out, should we unload the associated scene for this ViewModel, if any?
        /// </summary>
        [Tooltip("After transitioning out, should we unload the associated scene for this ViewModel, if any?")]
        public bool unloadSceneWhenOut;

        /// <summary>
        /// Any additional objects from this scene that should also be destroyed when the associated scene is unloaded
        /// </summary>
        [Tooltip("Any additional objects from this scene that should also be destroyed when the associated scene is unloaded")]
        public GameObject[] sceneMembersToDestroy;

        public GameObject visiblePooledContentPrefab;

        private GameObject currentVisibleContent;

        public string visiblePoolName;

        /// <summary>
        /// Manage a list of one-off listeners to alert when any property changes in this view
        /// </summary>
        private List<Action<string, object>> propertyChangedListeners = new List<Action<string, object>>(100);

        /// <summary>
        /// IsTransitioning counts a view as transitioning while this stack holds any entries.
        /// </summary>
        private Stack<Segue> pendingSegues = new Stack<Segue>();

        private bool isInSegue;

        private RectTransform canvasRectXform;

        private HashSet<string> activeStates = new HashSet<string>();

        /// <summary>
        /// Whether this ViewModel lies entirely outside of the cullAgainst bounds.
        /// </summary>
        public bool IsCulled { get; set; }

        /// <summary>
        /// Used by directional menu transition system
        /// </summary>
        public ViewModel NextViewModel { get; set; }

        /// <summary>
        /// Used by directional menu transition system
        /// </summary>
        public ViewModel PreviousViewModel { get; set; }

        public virtual bool IsModal { get { return false; } }

        /// <summary>
        /// Registers a domain event handler for version change events.
        /// </summary>
        /// <param name="handler"></param>
        protected void RegisterVersionChangeHandler(Action<VersionUpdatedEvent> handler)
        {
            _versionChangeHandler = DomainEvents.RegisterDomainEventHandler(handler);
        }

        protected virtual void OnEnable()
        {
            if (this.segueOnEnable)
            {
                Segue s = this.GetComponent<Segue>();
                if (s != null)
                {
                    Transition(s);
                }
            }
        }

        /// <summary>
        /// The ViewModel tracks the title of the current view.
        /// </summary>
        /// <value>The view title.</value>
        public virtual string ViewTitle { get { return this.name; } }

        public virtual void SetData(object data)
        {
            // Kept so that pooled content created later can be filled by replaying it through
            // SetData.
            _previousData = data;
        }

        /// <summary>
        /// Calls CommitChanges on all components attached to this view
        /// </summary>
        public virtual IEnumerator CommitChanges()
        {
            PropertyBinding[] bindings = gameObject.GetComponentsInChildren<PropertyBinding>();
            foreach (PropertyBinding binding in bindings)
            {
                binding.CommitChanges();
            }
            yield break;
        }

        /// <summary>
        /// Transition the specified segue.
        /// </summary>
        /// <param name="segue">Segue.</param>
        public virtual void Transition(Segue segue = null, bool reverseEdge = false)
        {
            // While any object in activateOnlyAfter is still active, the transition is deferred
            // and retried every frame, with the same segue and direction.
            if (AreAnyDependentsActive)
            {
                MojoApplication.StartApplicationCoroutine(TransitionAfterDependents(segue, reverseEdge));
            }
            else
            {
                // Fallback order: the segue passed in, then a Segue component on this object, then
                // a PopSegue.
                if (segue == null)
                {
                    segue = this.GetComponent<Segue>();
                    if (segue == null)
                    {
                        segue = Segue.GetSegue<PopSegue>(this);
                    }
                }
                // A null source means this view transitions in with no view being replaced.
                MojoApplication.Instance.SegueManager.Segue(segue, null, this, reverseEdge);
            }
        }

        /// <summary>
        /// Transitions to specified ViewModel component using the specified Segue
        /// </summary>
        /// <remarks>
        /// This will add a ViewModel component to the specified game object if it does not already have one.
        /// </remarks>
        /// <param name="segue">The segue to use</param>
        /// <param name="to">The game object to transition to</param>
        public void TransitionTo(Segue segue, GameObject to, bool reverseEdge = false)
        {
            MojoApplication.Instance.SegueManager.Segue(segue, this, ViewModel.EnsureViewController(to), reverseEdge);
        }

        /// <summary>
        /// Transition to the specified view using a PopSegue. If this ViewModel
        /// has a segue component attached, then that is used instead of the default.
        /// </summary>
        /// <param name="to">Where to transition to</param>
        public void TransitionTo(ViewModel to, bool reverseEdge = false)
        {
            Segue segue = this.GetComponent<Segue>();
            if (segue == null)
            {
                segue = Segue.GetSegue<PopSegue>(this);
            }
            TransitionTo(segue, to, reverseEdge);
        }

        /// <summary>
        /// Transition to the specified view using the specified segue
        /// </summary>
        /// <param name="segue">Which segue to use</param>
        /// <param name="to">Where to transition to</param>
        public void TransitionTo(Segue segue, ViewModel to, bool reverseEdge = false)
        {
            MojoApplication.Instance.SegueManager.Segue(segue, this, to, reverseEdge);
        }

        /// <summary>
        /// Transitions the out using a default PopSegue, unless a segue component is attached to this view,
        /// in which the attached segue is used.
        /// </summary>
        public virtual void TransitionOut(bool reverseEdge = false)
        {
            Segue segue = this.GetComponent<Segue>();
            if (segue == null)
            {
                segue = Segue.GetSegue<PopSegue>(this);
            }
            TransitionOut(segue, reverseEdge);
        }

        public void TransitionOut(Segue segue, bool reverseEdge = false)
        {
            // A null destination makes the segue manager only take this view out.
            MojoApplication.Instance.SegueManager.Segue(segue, this, null, reverseEdge);
        }

        public void TransitionToNext(Segue segue = null)
        {
            if (NextViewModel != null)
            {
                if (segue != null)
                {
                    TransitionTo(segue, NextViewModel);
                }
                else
                {
                    TransitionTo(NextViewModel);
                }
            }
        }
        public void TransitionToPrevious(Segue segue = null)
        {
            if (PreviousViewModel != null)
            {
                if (segue != null)
                {
                    // Going back to the previous view plays the transition with its edge reversed.
                    TransitionTo(segue, PreviousViewModel, true);
                }
                else
                {
                    TransitionTo(PreviousViewModel, true);
                }
            }
        }

        protected virtual void Start()
        {
            if(this.HandlesDebugCommandsWhileInactive)
            {
                CommandHandlers.RegisterCommandHandlers(this);
            }        

            // The activator only tracks views that opt in, either through managedActivation or by
            // listing activateStates.
            if (this.managedActivation || (this.activateStates != null && this.activateStates.Length > 0))
            {
                MojoApplication.Instance.Activator.RegisterViewModel(this);
            }

            this.UpdatePosition();

            // A localisation update raises a null property name, which is the same signal
            // RaiseAllPropertiesChanged sends for every property.
            _localizationsHandler = DomainEvents.RegisterDomainEventHandler<LocalizationsUpdatedEvent>(evt => { RaisePropertyChanged(null, null); });

            if (findCullAgainstMask)
            {
                // The view starts as culled, so the first LateUpdate that finds an overlap counts
                // as a change and loads pooled content.
                IsCulled = true;
                var maskComponent = this.GetComponentInParent<UnityEngine.UI.RectMask2D>();
                if (maskComponent != null)
                {
                    cullAgainst = maskComponent.GetComponent<RectTransform>();
                }
            }
            
        }

        /// <summary>
        /// Remove the reference to the ViewModel but leave the GameObject in the scene
        /// </summary>
        public void Destroy()
        {
            // This only removes the component, so pooled content is not handed back here, unlike
            // DestroyGameObject.
            _isDestroyed = true;
            if (MojoApplication.IsActive)
            {
                MojoApplication.Instance.Activator.UnregisterViewModel(this);
            }

            UnityEngine.Object.Destroy(this);
        }

        /// <summary>
        /// The built-in Destroy will remove the ViewModel but leave the gameobject, use this method instead if you want to remove them together
        /// </summary>
        public void DestroyGameObject()
        {
            // Pooled content is removed from the pool before the object is destroyed, because it
            // is parented under this object and is destroyed along with it.
            OnWillDestroy();
            if(MojoApplication.IsActive)
            {
                MojoApplication.Instance.Activator.UnregisterViewModel(this);
            }
            UnityEngine.Object.Destroy(this.gameObject);
        }

        protected virtual void OnDestroy()
        {
            if (_versionChangeHandler != null)
            {
                DomainEvents.UnregisterDomainEventHandler<VersionUpdatedEvent>(_versionChangeHandler);
            }

            if (_localizationsHandler != null)
            {
                DomainEvents.UnregisterDomainEventHandler<LocalizationsUpdatedEvent>(_localizationsHandler);
                _localizationsHandler = null;
            }

            // Unity also calls this after Destroy or DestroyGameObject, so the activator may be
            // asked to unregister this view twice.
            _isDestroyed = true;
            if (MojoApplication.IsActive)
            {
                MojoApplication.Instance.Activator.UnregisterViewModel(this);
            }
        }

        protected virtual void OnWillDestroy()
        {
            _isDestroyed = true;
            if (currentVisibleContent != null)
            {
                var pool = GameObjectInstancePool.GetPool(this.visiblePoolName, this.visiblePooledContentPrefab);
                pool.Remove(currentVisibleContent);
            }
        }

        private static readonly object[] emptyArgs = new object[0];

        private Dictionary<string, ParentPropertyValueProvider> parentProperties = new Dictionary<string, ParentPropertyValueProvider>();

        /// <summary>
        /// Gets a view model value of any parent in the hierarchy of
        /// type T that has a public property of the specified name that
        /// is casted to T. If unsuccessful, then it returns the specified
        /// default value.
        /// </summary>
        protected T GetParentViewModelValue<T>(string propertyName, T defaultVal = default(T))
        {
            T retVal = defaultVal;

            ParentPropertyValueProvider provider = null;
            // Lookups are cached per property name, including misses. A parent added or removed
            // later, or a type parameter that differs between calls for the same name, is not
            // looked up again.
            if (!parentProperties.TryGetValue(propertyName, out provider))
            {
                // GetComponentsInParent includes this object's own components, so this view and
                // its siblings are searched before any ancestor.
                var parents = GetComponentsInParent<ViewModel>();
                foreach (var p in parents)
                {
                    PropertyInfo propInfo = p.GetType().GetProperty(propertyName);
                    // Requires an exact type match; a property of a derived or assignable type is
                    // skipped.
                    if (propInfo != null && propInfo.PropertyType == typeof(T))
                    {
                        provider = new ParentPropertyValueProvider() { Host = p, PropInfo = propInfo };
                        break;
                    }
                }

                if (provider == null)
                {
                    // An empty provider caches the miss, so later calls return the default without
                    // reflection.
                    provider = new ParentPropertyValueProvider();
                }

                parentProperties[propertyName] = provider;
            }

            if (provider.PropInfo != null && provider.Host != null)
            {
                try
                {
                    // Reflection or getter failures are logged and the default value is returned.
                    retVal = (T)provider.PropInfo.GetValue(provider.Host, emptyArgs);
                }
                catch (Exception e)
                {
                    Debug.LogError("Failed to get parent ViewModel property: " + e);
                }
            }

            return retVal;
        }

        private readonly Vector3[] worldCorners = new Vector3[4];
        private readonly Vector3[] cullAgainstWorldCorners = new Vector3[4];

        private void UpdatePosition()
        {
            if (positionOverObject != null)
            {
                if (canvasRectXform == null)
                {
                    canvasRectXform = base.GetComponentInParent<Canvas>().GetComponent<RectTransform>();
                }

                Camera cameraToUse = (positionOverCamera != null) ? positionOverCamera : Camera.main;

                Vector3 targetPos = positionOverObject.transform.position + positionOverWorldOffset;
                Vector3 screenPoint = cameraToUse.WorldToViewportPoint(targetPos);
                // A negative z from WorldToViewportPoint means the target is behind the camera, so
                // its projected x and y are mirrored and cannot be used directly.
                if (screenPoint.z < 0)
                {
                    if (clampToScreenEdges)
                    {
                        // When clamping, a target behind the camera is flipped horizontally and
                        // pushed to the bottom edge, so the view stays on screen on the side
                        // nearest the object instead of being hidden.
                        screenPoint.x = 1f - screenPoint.x;
                        screenPoint.y = 0;
                        // A small positive depth marks the point as in front of the camera for the
                        // rest of this method.
                        screenPoint.z = 0.1f;
                        IsBehind3d = false;
                    }
                    else
                    {
                        IsBehind3d = true;
                    }
                }
                else
                {
                    IsBehind3d = false;
                }

                if (!IsBehind3d)
                {
                    // Maps viewport coordinates (0..1) to canvas space centred on the canvas
                    // pivot; e.g. a viewport x of 0.75 on a 1000-wide canvas gives 750 - 500 =
                    // 250.
                    Vector2 appUiTarget = new Vector2(screenPoint.x * canvasRectXform.sizeDelta.x - canvasRectXform.sizeDelta.x * 0.5f,
                        screenPoint.y * canvasRectXform.sizeDelta.y - canvasRectXform.sizeDelta.y * 0.5f);
                    appUiTarget += positionOverCanvasOffset;
                    this.GetComponent<RectTransform>().anchoredPosition = appUiTarget;
                }
            }

            if (clampToScreenEdges)
            {
                if (canvasRectXform == null)
                {
                    canvasRectXform = base.GetComponentInParent<Canvas>().GetComponent<RectTransform>();
                }

                RectTransform rectTransform = GetComponent<RectTransform>();

                float xEdge = canvasRectXform.sizeDelta.x * 0.5f;
                float yEdge = canvasRectXform.sizeDelta.y * 0.5f;
                // Bounds are measured in the canvas's local space, so they compare directly with
                // the half-size edges, which assume a centred canvas pivot.
                Bounds rectToCheckAgainst = RectTransformUtility.CalculateRelativeRectTransformBounds(canvasRectXform, rectTransform);

                float diff;
                // Only one horizontal edge is corrected per frame; a view wider than the canvas is
                // pushed back from the right edge and can still hang past the left.
                if (rectToCheckAgainst.max.x > xEdge)
                {
                    diff = rectToCheckAgainst.max.x - xEdge;
                    rectTransform.anchoredPosition -= Vector2.right * diff;
                }
                else if (rectToCheckAgainst.min.x < -xEdge)
                {
                    // Here diff is negative, so subtracting it moves the view right by the
                    // overflow; e.g. min.x = -520 against an edge of -500 gives diff = -20 and a
                    // shift of +20.
                    diff = rectToCheckAgainst.min.x + xEdge;
                    rectTransform.anchoredPosition -= Vector2.right * diff;
                }

                if (rectToCheckAgainst.max.y > yEdge)
                {
                    diff = rectToCheckAgainst.max.y - yEdge;
                    rectTransform.anchoredPosition -= Vector2.up * diff;
                }
                else if (rectToCheckAgainst.min.y < -yEdge)
                {
                    diff = rectToCheckAgainst.min.y + yEdge;
                    rectTransform.anchoredPosition -= Vector2.up * diff;
                }
            }
        }

        protected virtual void LateUpdate()
        {
            UpdatePosition();

            if (cullAgainst != null)
            {
                if (this.canvas == null)
                {
                    this.canvas = base.GetComponentInParent<Canvas>();
                    this.canvasTransform = canvas.transform;
                }

                if (this.rectTransform == null)
                {
                    this.rectTransform = base.GetComponent<RectTransform>();
                }

                this.rectTransform.GetWorldCorners(worldCorners);
                for (int i = 0; i < 4; i++)
                {
                    // Both rectangles are converted into the canvas's local space so that they
                    // overlap-test in one shared coordinate system, whatever their parents'
                    // transforms.
                    worldCorners[i] = canvasTransform.InverseTransformPoint(worldCorners[i]);
                }

                this.cullAgainst.GetWorldCorners(cullAgainstWorldCorners);
                for (int i = 0; i < 4; i++)
                {
                    cullAgainstWorldCorners[i] = canvasTransform.InverseTransformPoint(cullAgainstWorldCorners[i]);
                }

                // Corners 0 and 2 are bottom-left and top-right, so together they define the full
                // rectangle once both sets are in the same canvas space.
                Rect cullRect = new Rect(worldCorners[0].x, worldCorners[0].y, worldCorners[2].x - worldCorners[0].x, worldCorners[2].y - worldCorners[0].y);
                Rect maskRect = new Rect(cullAgainstWorldCorners[0].x, cullAgainstWorldCorners[0].y, cullAgainstWorldCorners[2].x - cullAgainstWorldCorners[0].x, cullAgainstWorldCorners[2].y - cullAgainstWorldCorners[0].y);
                // The view counts as culled only when it lies entirely outside the mask; any
                // partial overlap keeps it visible.
                bool isCulled = !cullRect.Overlaps(maskRect);
                // Pooled content is only fetched or returned when the culled state flips, never
                // every frame.
                if (isCulled != IsCulled)
                {
                    IsCulled = isCulled;

                    if (this.visiblePooledContentPrefab != null)
                    {
                        var pool = GameObjectInstancePool.GetPool(this.visiblePoolName, this.visiblePooledContentPrefab);
                        if (isCulled)
                        {
                            // A view that is being destroyed does not return its content here,
                            // because OnWillDestroy removes it from the pool instead.
                            if (currentVisibleContent != null && !_isDestroyed)
                            {
                                pool.Return(currentVisibleContent);
                                OnContentHidden();
                            }
                        }
                        else
                        {
                            // A new instance is fetched each time the view becomes visible again;
                            // it relies on the earlier one having been returned when the view was
                            // culled.
                            currentVisibleContent = pool.Get();
                            currentVisibleContent.transform.SetParent(this.transform, false);
                            currentVisibleContent.transform.localScale = Vector3.one;

                            RectTransform rectXform = currentVisibleContent.GetComponent<RectTransform>();
                            rectXform.anchoredPosition = Vector3.zero;

                            BindingsCollector bc = currentVisibleContent.GetComponent<BindingsCollector>();
                            if (bc == null)
                            {
                                bc = currentVisibleContent.AddComponent<BindingsCollector>();
                            }

                            for (int bci = 0; bci < bc.PropertyBindings.Length; bci++)
                            {
                                PropertyBinding pb = bc.PropertyBindings[bci];
                                // Bindings on the pooled prefab may still point at another
                                // instance of the same ViewModel type, or at the prefab's one, so
                                // they are rebound to this instance. Bindings aimed at other
                                // ViewModel types are left untouched.
                                if (pb.ViewModel != null && pb.ViewModel.GetType() == this.GetType())
                                {
                                    pb.ViewModel = this;
                                }
                            }

                            for (int bci = 0; bci < bc.CommandBindings.Length; bci++)
                            {
                                CommandBinding cb = bc.CommandBindings[bci];
                                if (cb.ViewModel != null && cb.ViewModel.GetType() == this.GetType())
                                {
                                    cb.ViewModel = this;
                                }
                            }

                            // The last data passed to SetData is replayed so that freshly bound
                            // content shows current values. This relies on overrides of SetData
                            // calling the base method, which records the data.
                            this.SetData(this._previousData);

                            OnContentVisible();
                        }
                    }
                    
                }
            }
        }

        protected virtual void OnContentVisible()
        { }

        protected virtual void OnContentHidden()
        { }

        private RectTransform rectTransform;
        private Canvas canvas;
        private Transform canvasTransform;
        private object _previousData;

        /// <summary>
        /// Adds a plain ViewModel when the object has none, so any GameObject can be a transition
        /// target. Returns null for a null object.
        /// </summary>
        internal static ViewModel EnsureViewController(GameObject go)
        {
            if (go == null)
                return null;

            ViewModel viewController = go.GetComponent<ViewModel>();
            if (viewController == null)
            {
                go.AddComponent(typeof(ViewModel));
                viewController = go.GetComponent<ViewModel>();
            }
            return viewController;
        }

        /// <summary>
        /// Whether this ViewModel is transitioning into or out of view.
        /// </summary>
        public bool IsTransitioning { get { return pendingSegues.Count > 0 || isInSegue; } }

        /// <summary>
        /// Whether this ViewModel is transitioning into or out of view, or
        /// whether any of its parent ViewModels are transitioning into or out of view.
        /// </summary>
        public bool IsTransitioningInHierarchy
        {
            get
            {
                bool result = IsTransitioning;
                if (!result)
                {
                    // Make sure no parents are transitioning either
                    ViewModel[] parents = gameObject.GetComponentsInParent<ViewModel>();
                    foreach (ViewModel p in parents)
                    {
                        if (p.IsTransitioning)
                        {
                            result = true;
                            break;
                        }
                    }
                }
                return result;
            }
        }

        public virtual void HandleSegueBegin()
        {
            // ViewModel is no longer cleared for input, because a transition is occurring.
            this.isInSegue = true;

            this.ExecuteOnSiblings(sibling => { sibling.HandleSegueBegin(); });
        }

        public virtual void HandleSegueComplete()
        {
            this.isInSegue = false;

            this.ExecuteOnSiblings(sibling => { sibling.HandleSegueComplete(); });

            // The scene is unloaded only at the end of a transition that has left this object
            // inactive, which means after transitioning out.
            if (!this.gameObject.activeSelf && unloadSceneWhenOut)
            {
                CommonServiceFactory.GetService<SceneLoader>().UnloadSceneForViewModel(this);
            }
        }

        private List<ViewModel> _siblingViewModels;
        private IDomainEventHandler<VersionUpdatedEvent> _versionChangeHandler;
        private IDomainEventHandler<LocalizationsUpdatedEvent> _localizationsHandler;
        private bool _isDestroyed;

        public void BringToFront()
        {
            // Moves this object and every ancestor up to the nearest Canvas to the end of its
            // sibling list. The Canvas object itself is not reordered.
            Transform parentSearch = transform;
            while (parentSearch != null)
            {
                if (parentSearch.GetComponent<Canvas>() == null)
                {
                    parentSearch.SetAsLastSibling();
                    parentSearch = parentSearch.parent;
                }
                else
                {
                    break;
                }
            }
        }

        public void SetStateActive(string stateName, bool isActive, bool notifyParents = true)
        {
            bool wasChanged = false;

            if (isActive)
            {
                if (!activeStates.Contains(stateName))
                {
                    if (OnStateActivationChanged != null)
                    {
                        OnStateActivationChanged(this, stateName, true);
                    }

                    activeStates.Add(stateName);
                    HandleStateActiveChanged(stateName, true);

                    wasChanged = true;
                }
            }
            else
            {
                if (activeStates.Contains(stateName))
                {
                    if (OnStateActivationChanged != null)
                    {
                        OnStateActivationChanged(this, stateName, false);
                    }

                    activeStates.Remove(stateName);
                    HandleStateActiveChanged(stateName, false);

                    wasChanged = true;
                }
            }

            if (wasChanged && notifyParents)
            {
                foreach (ViewModel parent in gameObject.GetComponentsInParent<ViewModel>())
                {
                    // Parents are told to notify their own parents only when the state is being
                    // activated, so a deactivation is not pushed further up the chain. The list
                    // includes this view, which makes no change the second time because the state
                    // is already set.
                    parent.SetStateActive(stateName, isActive, isActive);
                }
            }
        }

        public bool IsAnyStateActive(string[] matches, bool includingParents = false)
        {
            bool anyMatch = false;
            if (matches != null)
            {
                foreach (string match in matches)
                {
                    if (IsStateActive(match, includingParents))
                    {
                        anyMatch = true;
                        break;
                    }
                }
            }
            return anyMatch;
        }

        public bool IsStateActive(string stateName, bool includeParents = false)
        {
            bool isActive = activeStates.Contains(stateName);
            if (!isActive)
            {
                if (includeParents)
                {
                    foreach (ViewModel parent in gameObject.GetComponentsInParent<ViewModel>())
                    {
                        // Skips this view, which GetComponentsInParent returns first. Each parent
                        // repeats the search with its own ancestors, so ancestors can be checked
                        // more than once.
                        if (parent != this && parent.IsStateActive(stateName, includeParents))
                        {
                            isActive = true;
                            break;
                        }
                    }
                }
            }
            return isActive;
        }

        protected void RaiseAllPropertiesChanged()
        {
            RaisePropertyChanged(null, null);
        }

        /// <summary>
        /// Raises the named property with its current value; a null name raises every property.
        /// </summary>
        protected void RaisePropertyChanged(string prop = null)
        {
            var property = prop == null ? null : GetType().GetProperty(prop);
            RaisePropertyChanged(prop, property != null && property.CanRead && property.GetIndexParameters().Length == 0 ? property.GetValue(this, null) : null);
        }

        protected void RaisePropertyChanged(string propertyName, object newValue)
        {
            // Listeners are called in the order the HashSet gives, which is not the order they
            // were added. One-off listeners are always called after them, in the order they were
            // added.
            if (listeners != null)
            {
                foreach (var listener in listeners)
                {
                    listener.OnRaisePropertyChanged(propertyName, newValue);
                }
            }

            // Indexing by count means a listener removed during this loop can cause the next
            // listener to be skipped.
            for (int i = 0; i < this.propertyChangedListeners.Count; i++)
            {
                this.propertyChangedListeners[i].Invoke(propertyName, newValue);
            }
        }

        /// <summary>
        /// Consult a panel about whether or not it should be active,
        /// based on panels own criteria. This method should be overridden by subclasses.
        /// </summary>
        /// <value><c>true</c> if should be active; otherwise, <c>false</c>.</value>
        public virtual bool ShouldBeActive
        {
            get { return true; }
        }

        private HashSet<IViewModelListener> listeners;
        private bool isVisible = true;
        private bool isBehind3d;
        private CanvasGroup canvasGroup;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        /// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
        public bool IsVisible
        {
            get { return isVisible; }
            set 
            {
                if (isVisible != value)
                {
                    isVisible = value;
                    this.UpdateVisibility();

                    var groupParentXform = transform.parent;
                    // Assumes this view has a parent transform; a root-level view would fail here.
                    var vmGroup = groupParentXform.GetComponent<ViewModelVisibilityGroup>();
                    if (vmGroup != null)
                    {
                        vmGroup.HandleChildViewModelVisible(this, isVisible);
                    }
                }
            }
        }

        private bool IsBehind3d
        {
            get { return isBehind3d; }
            set
            {
                if (isBehind3d != value)
                {
                    isBehind3d = value;
                    UpdateVisibility();
                }
            }
        }

        private void UpdateVisibility()
        {
            // A view is drawn only when it is both visible and not behind the camera. Either flag
            // alone hides it and blocks input.
            bool isRenderedVisible = isVisible && !isBehind3d;
            if (canvasGroup == null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
                if (canvasGroup == null)
                {
                    // A CanvasGroup is added when missing, so that hiding the view does not
                    // disable the GameObject or stop its updates.
                    canvasGroup = gameObject.AddComponent<CanvasGroup>();
                }
            }
            canvasGroup.alpha = (isRenderedVisible) ? 1f : 0f;
            canvasGroup.interactable = canvasGroup.blocksRaycasts = isRenderedVisible;
        }

        protected virtual void HandleStateActiveChanged(string stateChanged, bool isActive)
        {
        }

        /// <summary>
        /// Used for raising events to global listeners
        /// </summary>
        /// <param name="bindingTag">Binding tag.</param>
        public void RaiseTrigger(string bindingTag, object data = null)
        {
            if (listeners != null)
            {
                foreach (var listener in listeners)
                {
                    listener.OnRaiseTrigger(bindingTag, data);
                }
            }

            // Inactive children are included, so triggers reach bindings on hidden parts of the
            // view.
            TriggerBinding[] bindings = gameObject.GetComponentsInChildren<TriggerBinding>(true);
            foreach (TriggerBinding binding in bindings)
            {
                if (binding.bindingTag == bindingTag)
                {
                    binding.Fire(data);
                }
            }
        }

        public void RaiseMessageToChildViewModels(string methodName, object data = null)
        {
            if (listeners != null)
            {
                foreach (var listener in listeners)
                {
                    listener.OnRaiseMessageToChildViewModels(methodName, data);
                }
            }

            object[] args = emptyArgs;
            if (data != null)
            {
                // A target method must take no parameters when data is null, or one parameter when
                // it is not; any other signature throws from Invoke.
                args = new object[1] { data };
            }

            // Includes this object's own ViewModels and inactive children. Matching is by public
            // method name, and a name with overloads makes GetMethod throw.
            ViewModel[] vms = gameObject.GetComponentsInChildren<ViewModel>(true);
            foreach (ViewModel vm in vms)
            {
                MethodInfo methodInfo = vm.GetType().GetMethod(methodName);
                if (methodInfo != null)
                {
                    methodInfo.Invoke(vm, args);
                }
            }
        }

        public virtual void OnWillTransitionOut()
        {
            if (this.WillTransitionOut != null)
            {
                this.WillTransitionOut();
            }

            this.ExecuteOnSiblings(sibling => { sibling.OnWillTransitionOut(); });
        }

        public virtual void OnWillTransitionIn()
        {
            if (this.WillTransitionIn != null)
            {
                this.WillTransitionIn();
            }

            this.ExecuteOnSiblings(sibling => { sibling.OnWillTransitionIn(); });
        }

        private static bool _isExecutingOnSiblings;

        /// <summary>
        /// MonoBehaviors of the same type on one gameobject don't know how to find each other, so we handle it explicitly
        /// here. Supports nested siblings.
        /// </summary>
        /// <param name="action"></param>
        private void ExecuteOnSiblings(Action<ViewModel> action)
        {
            // The flag is static, so while any ViewModel is running sibling calls, nested calls
            // from the siblings' overrides do not run again. This stops siblings from calling each
            // other back and forth forever.
            if (!_isExecutingOnSiblings)
            {
                _isExecutingOnSiblings = true;
                try
                {
                    for (int i = 0; i < SiblingViewModels.Count; i++)
                    {
                        action(SiblingViewModels[i]);
                    }
                }
                finally
                {
                    _isExecutingOnSiblings = false;
                }
            }
        }

        private List<ViewModel> SiblingViewModels
        {
            get
            {
                // The sibling list is built once; ViewModels added to this object later are not
                // included.
                if (_siblingViewModels == null)
                {
                    _siblingViewModels = new List<ViewModel>();
                    foreach (ViewModel vm in this.GetComponents<ViewModel>())
                    {
                        if (vm != this)
                        {
                            _siblingViewModels.Add(vm);
                        }
                    }
                }
                return _siblingViewModels;
            }
        }

        /// <summary>
        /// Whether navigation from this view is currently locked.
        /// </summary>
        public virtual bool IsNavigationLocked { get; set; }
        
        internal virtual bool HandlesDebugCommandsWhileInactive
        {
            get
            {
                return false;
            }
        }

        private System.Collections.IEnumerator TransitionAfterDependents(Segue segue, bool reverseEdge)
        {
            while (AreAnyDependentsActive)
            {
                yield return null;
            }
            Transition(segue, reverseEdge);
        }

        private bool AreAnyDependentsActive
        {
            get
            {
                bool dependentActive = false;
                if (activateOnlyAfter != null && activateOnlyAfter.Length > 0)
                {
                    for (int i = 0; i < activateOnlyAfter.Length; ++i)
                    {
                        // A null entry in activateOnlyAfter throws here.
                        if (activateOnlyAfter[i].gameObject.activeInHierarchy)
                        {
                            dependentActive = true;
                            break;
                        }
                    }
                }
                return dependentActive;
            }
        }
    }
}
