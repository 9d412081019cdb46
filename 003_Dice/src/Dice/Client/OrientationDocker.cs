/*
 * Moves this UI object under the OrientationDockingPort whose name and orientation match the
 * current screen layout. Docking runs once in Start and again on every ScreenLayoutChangedEvent,
 * until OnDestroy unregisters the handler. Dock only acts when the orientation reported by
 * ScreenManager differs from the last one it handled. When it acts, it takes any ViewModel off the
 * RootViewStack, reparents and stretches the rect to fill the port, and copies the port's layer to
 * the whole subtree. It then notifies any ViewModelVisibilityGroup on the port and, in portrait,
 * hides the ViewModel unless told to stay active.
 */
using System.Linq;
using TorneVik.Client.Services;
using TorneVik.Common;

namespace Dice.Client
{
    using UnityEngine;

    /// <summary>
    /// Dynamically parents this object to an OrientationDockingPort based on
    /// screen orientation, so game screens can send occasionally send tooltips
    /// and blackout behind themselves without having a duplicate screen for
    /// both orientations
    /// </summary>
    public class OrientationDocker : MonoBehaviour
    {
        [SerializeField] private string _dockingPortName;
        /// <summary>
        /// When set, the ViewModel keeps its visibility after docking into a portrait port;
        /// otherwise Dock makes it invisible there.
        /// </summary>
        [SerializeField] private bool _stayActiveInPortrait;

        /// <summary>
        /// Cached by the lazy properties below; a null result is searched for again on the next
        /// access because the getters test for null.
        /// </summary>
        private RectTransform _landscapeDockingPort;
        private RectTransform _portraitDockingPort;
        
        private RectTransform _rectTransform;
        /// <summary>
        /// Starts false, so a first Dock while in portrait sees no change and leaves the object
        /// under its scene parent; the first move happens on a switch to landscape.
        /// </summary>
        private bool _isLandscape;
        private IDomainEventHandler<ScreenLayoutChangedEvent> _layoutChangedHandler;

        private void Start()
        {
            _rectTransform = GetComponent<RectTransform>();
            Dock();
            _layoutChangedHandler = DomainEvents.RegisterDomainEventHandler<ScreenLayoutChangedEvent>(evt => Dock());
        }

        private void OnDestroy()
        {
            DomainEvents.UnregisterDomainEventHandler(_layoutChangedHandler);
        }

        private void Dock()
        {
            // only re-dock when the orientation changes
            bool isLandscape = CommonServiceFactory.GetService<ScreenManager>().IsLandscape;
            if (isLandscape != _isLandscape)
            {
                RectTransform dockingPort = isLandscape ? LandscapeDockingPort : PortraitDockingPort;
                if (dockingPort == null)
                {
                    Debug.LogWarning("OrientationDocker can't find a port named [" + _dockingPortName + "] to dock into", this);
                }
                else
                {
                    var rootViewStack = CommonServiceFactory.GetService<RootViewStack>();
                    var viewModel = GetComponent<RentaFen.ViewModel>();
                    if (viewModel != null)
                    {
                        // Taken off the RootViewStack before the move; the visibility group on the
                        // new port is notified afterwards.
                        rootViewStack.Remove(viewModel, true);
                    }

                    _rectTransform.SetParent(dockingPort);
                    // Anchors at 0 and 1 with a zero sizeDelta stretch the rect to exactly fill
                    // the port, and the scale is reset so the old parent's scale does not carry
                    // over.
                    _rectTransform.anchorMin = Vector2.zero;
                    _rectTransform.anchorMax = Vector2.one;
                    _rectTransform.sizeDelta = Vector2.zero;
                    _rectTransform.localScale = Vector3.one;

                    // Applied to every descendant so that anything filtering by layer, such as
                    // camera culling, treats the docked subtree like the port.
                    SetLayer(gameObject, dockingPort.gameObject.layer);

                    //since we add/remove our viewmodel from RootViewStack directly, we need to let its parent
                    //ViewModelVisibilityGroup (if any) explicitly know about it.
                    var vmGroup = dockingPort.GetComponent<ViewModelVisibilityGroup>();
                    if (vmGroup != null)
                    {
                        vmGroup.HandleChildAdded(gameObject);
                    }

                    if (!isLandscape && viewModel != null && !_stayActiveInPortrait)
                    {
                        viewModel.IsVisible = false;
                    }
                }
                // Recorded even when no port was found, so a missing port is not searched for
                // again until the orientation changes.
                _isLandscape = isLandscape;
            }
        }

        /// <summary>
        /// Recursive: sets the layer on go, then on each child returned by Children(), down the
        /// whole hierarchy.
        /// </summary>
        private void SetLayer(GameObject go, int layer)
        {
            go.layer = layer;
            foreach (var child in go.transform.Children())
            {
                SetLayer(child.gameObject, layer);
            }
        }

        private RectTransform LandscapeDockingPort
        {
            get
            {
                if (_landscapeDockingPort == null)
                {
                    _landscapeDockingPort = FindDockingPort(_dockingPortName, true);
                }
                return _landscapeDockingPort;
            }
        }

        private RectTransform PortraitDockingPort
        {
            get
            {
                if (_portraitDockingPort == null)
                {
                    _portraitDockingPort = FindDockingPort(_dockingPortName, false);
                }
                return _portraitDockingPort;
            }
        }

        private RectTransform FindDockingPort(string portName, bool landscape)
        {
            RectTransform dockingPort = null;
            // A port matches only when both its name and its landscape flag equal the request; if
            // several match, the first one FindObjectsOfType returns is used.
            var foundPort = FindObjectsOfType<OrientationDockingPort>().FirstOrDefault(x => x.DockingPortName == portName && x.IsLandscape == landscape);
            if (foundPort != null)
            {
                dockingPort = foundPort.GetComponent<RectTransform>();
            }
            return dockingPort;
        }
    }

    /// <summary>
    /// Scene marker naming a docking target and the orientation it serves; OrientationDocker finds
    /// ports by both values.
    /// </summary>
    public class OrientationDockingPort : MonoBehaviour
    {
        [SerializeField] private string _dockingPortName;
        [SerializeField] private bool _isLandscape;
        
        public string DockingPortName
        {
            get { return _dockingPortName; }
        }
        public bool IsLandscape
        {
            get { return _isLandscape; }
        }
    }
}
