/*
 * Keeps a grabbed transform's y following this object's y, within optional top and bottom limit
 * transforms. Start resolves the three transforms from their grab fields, may glue one frame
 * later, and tracks whether the weekly goal is met when recurring challenges are enabled. Each
 * Update either follows unconditionally once the goal is met, follows while glued, or waits until
 * this object's y crosses the element's y before gluing again. A layout-change event marks
 * visibility as stale, and the element is recentered on the first check afterwards that finds the
 * collider inside the main camera's frustum.
 */
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;
using Dice.Client;
using Opencoding.CommandHandlerSystem;
using System.Collections;

public class VerticalGlueElement : MonoBehaviour
{
    [Tooltip("The transform that will be driven by this glue element."), SerializeField]
    private GrabTransform _grabGluedElement;
    [Tooltip("Stop driving the glued element when this transform moves above this point."), SerializeField]
    private GrabTransform _grabTopLimit;
    [Tooltip("Stop driving the glued element when this transform moves below this point."), SerializeField]
    private GrabTransform _grabBottomLimit;

    [SerializeField]
    [Tooltip("Set y position of glued element to this transform's y value at start.")]
    private bool _glueAtStart;

    [SerializeField]
    [Tooltip("Option that doesn't stick the object at the top limit when scrolling down.")]
    private bool _dontGlueAtTopLimitWhenScrollingDown;

    [SerializeField]
    [Tooltip("Is the referenced gameobject the StickyMe gameobject.")]
    private bool _mobileAfterGoalIsCompleted;

    [SerializeField]
    [Tooltip("Should the grabbed transform be recentered after an orientation change.")]
    private bool _recenterAfterOrientationChange;

    [Tooltip("Collider of the anchor.  This is used to check if this object is visible."), SerializeField]
    private BoxCollider2D _collider;
    
    [SerializeField]
    private bool _ignoreGoalCompleted;

    private Transform _gluedElement;
    private Transform _bottomLimit;
    private Transform _topLimit;

    /// <summary>
    /// True while the element follows this object; it is cleared when a limit is passed and set
    /// again when the two y values cross.
    /// </summary>
    private bool _glued = false;
    /// <summary>
    /// The previous frame's offset between the element and this object; its sign is compared to
    /// detect a crossing.
    /// </summary>
    private float _lastDelta = 0f;

    private bool _goalCompleted = false;

    private IDomainEventHandler<ScreenLayoutChangedEvent> _orientationHandler;
    private bool _screenLayoutChanged;
    private bool _visibility;

    private bool WasPreviouslyVisible { get; set; }

    /// <summary>
    /// Each write saves the old value first, so BecameVisible is true only on the check that
    /// switches visibility from off to on.
    /// </summary>
    private bool IsVisible
    {
        get { return _visibility; }
        set
        {
            WasPreviouslyVisible = _visibility;
            _visibility = value;
        }
    }

    private bool BecameVisible { get { return IsVisible && !WasPreviouslyVisible; } }
    
    System.Collections.IEnumerator Start()
    {
        if (_grabGluedElement != null)
            _gluedElement = _grabGluedElement.Grab();
        if (_grabTopLimit != null)
            _topLimit = _grabTopLimit.Grab();
        if (_grabBottomLimit != null)
            _bottomLimit = _grabBottomLimit.Grab();

        // Without a glued element the whole object is deactivated, which keeps Update from running
        // with no element to move.
        if (_gluedElement == null)
            gameObject.SetActive(false);
        else if (_glueAtStart)
            StartCoroutine(_forceGlueDelayed());

        // The wait below holds back the rest of Start, including the visibility check, until the
        // WeeklyChallengeManager service exists.
        if (Singleton<TorneVik.Client.Services.FeatureService>.Instance.HasFeature("RecurringChallenges"))
        {
            yield return new WaitWhile(() => !CommonServiceFactory.ServiceExists<WeeklyChallengeManager>());

            var weeklyChallengeManager = CommonServiceFactory.GetService<WeeklyChallengeManager>();
            WeeklyChallengeLobbyViewModel wclvm = CommonServiceFactory.GetService<Views>().WeeklyChallengeLobbyView;
            weeklyChallengeManager.OnPropertyChanged +=
                (propertyName) =>
                {
                    // The goal state is refreshed when the challenge becomes ready or updates, and
                    // it is also read once right after subscribing.
                    if (propertyName == "WeeklyChallengeReady" || propertyName == "WeeklyChallengeUpdate")
                    {
                        _goalCompleted = wclvm.GoalMet;
                    }
                };
            _goalCompleted = wclvm.GoalMet;
        }

        if (_collider != null)
        {
            IsVisible = CheckVisibility();
            _screenLayoutChanged = false;
        }
    }

    void OnEnable()
    {
        if (_recenterAfterOrientationChange)
        {
            _orientationHandler = DomainEvents.RegisterDomainEventHandler<ScreenLayoutChangedEvent>(OnOrientationChanged);
        }
    }

    void OnDisable()
    {
        if (_recenterAfterOrientationChange)
        {
            DomainEvents.UnregisterDomainEventHandler(_orientationHandler);
        }
    }

    void OnOrientationChanged(ScreenLayoutChangedEvent evt)
    {
        _screenLayoutChanged = true;
        IsVisible = false;
    }

    IEnumerator _forceGlueDelayed()
    {
        // Yielding null defers the glue to the next frame.
        yield return null;
        GlueAt(transform.position.y);
    }

    void Update()
    {
        // Once the weekly goal is met, the element follows this object regardless of the limits,
        // unless _mobileAfterGoalIsCompleted or _ignoreGoalCompleted is set.
        if (!_mobileAfterGoalIsCompleted && _goalCompleted && !_ignoreGoalCompleted)
        {
            GlueAt(transform.position.y);
        }
        else if (_glued)
        {
            // Passing a limit unglues the element and parks it at that limit's y, where it stays
            // until the offsets cross again.
            if (_topLimit != null && transform.position.y > _topLimit.position.y)
            {
                _glued = false;
                GlueAt(_topLimit.position.y);
            }
            else if (_bottomLimit != null && transform.position.y < _bottomLimit.position.y)
            {
                _glued = false;
                GlueAt(_bottomLimit.position.y);
            }
            else
            {
                GlueAt(transform.position.y);
            }
        }
        else
        {
            //Detect zero crossing of the delta between glued element and the glue.
            float delta = _gluedElement.position.y - transform.position.y;
            // For example, an offset of -0.3 last frame and +0.2 now means this object passed the
            // element's y, so gluing resumes; an offset within 0.0001 also counts.
            if (Mathf.Abs(delta) <= 0.0001f || (delta > 0 && _lastDelta < 0) || (delta < 0 && _lastDelta > 0))
            {
                _glued = true;
                if (_dontGlueAtTopLimitWhenScrollingDown)
                {
                    GlueAt(transform.position.y);
                }
            }
            else if (_glueAtStart && _topLimit != null && !_dontGlueAtTopLimitWhenScrollingDown)
            {
                GlueAt(_topLimit.position.y);
            }

            _lastDelta = delta;
        }

        // After a layout change, the visibility check repeats every frame until the collider is
        // seen again.
        if (_screenLayoutChanged)
        {
            IsVisible = CheckVisibility();
            if(BecameVisible)
            {
                GlueAt(transform.position.y);
                _screenLayoutChanged = false;
            }
        }
    }

    void GlueAt(float y)
    {
        if (_gluedElement != null)
        {
            _gluedElement.position = new Vector3(_gluedElement.position.x, y, _gluedElement.position.z);
        }
    }

    /// <summary>
    /// Called by WeeklyChallengeLobbyScroller once its lobby is ready for display.
    /// </summary>
    public void CenterGrabbedGameobject()
    {
        GlueAt(transform.position.y);
    }

    /// <summary>
    /// Check if this gameobject is visible in the canvas.
    /// </summary>
    /// <returns>True if visible</returns>
    bool CheckVisibility()
    {
        // Tests the collider's world bounds against Camera.main's frustum planes, so a box that is
        // only partly inside still counts as visible.
        if (_collider == null)
            return false;

        Camera camera = Camera.main;
        var cameraPlanes = GeometryUtility.CalculateFrustumPlanes(camera);
        return GeometryUtility.TestPlanesAABB(cameraPlanes, _collider.bounds);    
    }
}
