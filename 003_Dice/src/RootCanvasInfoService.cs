/*
 * Publishes the root canvas, its camera and transform, and a ratio of canvas height units per
 * screen pixel as a registered service. The Compute coroutine waits for an EventSystem, then
 * recomputes that ratio and raises a layout-changed event. It also sets the drag threshold from
 * the screen dpi. Compute starts in Awake, again in Start, and again on each
 * ScreenLayoutChangedEvent, whose handler is unregistered in OnDestroy.
 */
using System.Collections;
using Dice.Client;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TorneVik.Client.Services;
using TorneVik.Common;
public class RootCanvasInfoService : MonoBehaviour {

    private RectTransform _canvasTransform;
    private CanvasScaler _canvasScaler;
	private Canvas _rootCanvas;
	private Camera _rootCanvasCamera;
    /// <summary>
    /// Remains 0 until the first Compute gets past its wait for an EventSystem.
    /// </summary>
    private float _worldYPerPixel;

    /// <summary>
    /// One event instance is reused for every raise.
    /// </summary>
    private RootCanvasLayoutChangedEvent _layoutChangedEvent = new RootCanvasLayoutChangedEvent();
    private IDomainEventHandler<ScreenLayoutChangedEvent> _screenLayoutChangedHandler;

	void Awake ()
	{
	    CommonServiceFactory.Register(this);
        _canvasTransform = GetComponent<RectTransform>();
        _canvasScaler = GetComponent<CanvasScaler>();
		_rootCanvas = GetComponent<Canvas> ();
		// Read once here, so a camera assigned to the canvas later is not picked up.
		_rootCanvasCamera = _rootCanvas.worldCamera;
        StartCoroutine(Compute());
    }
	// Use this for initialization
	void Start () {
        StartCoroutine(Compute());
	    _screenLayoutChangedHandler = DomainEvents.RegisterDomainEventHandler<ScreenLayoutChangedEvent>(evt => { StartCoroutine(Compute()); });
	}
	void OnDestroy ()
	{
	    DomainEvents.UnregisterDomainEventHandler(_screenLayoutChangedHandler);
	}
    public float WorldYPerPixel
    {
        get { return _worldYPerPixel; }
    }
    private IEnumerator Compute()
    {
        // We need to wait until we have an event system to accurately compute the right hand anchors for various widgets.
        yield return new WaitWhile(() => EventSystem.current == null);

        if (_canvasTransform != null)
        {
            float worldHeight = _canvasTransform.rect.height;
            // Example: a canvas rect height of 1920 on a 960-pixel-high screen gives 2 units per
            // pixel.
            _worldYPerPixel = worldHeight / Screen.height;

            DomainEvents.Raise(_layoutChangedEvent);
        }

        // Pixel drag threshold derived from the screen dpi
        if (EventSystem.current != null)
            EventSystem.current.pixelDragThreshold = Mathf.RoundToInt(Screen.dpi * .03f);

    }

    public Canvas RootCanvas
	{
		get { return _rootCanvas; }
	}

	public Camera RootCanvasCamera
	{
		get { return _rootCanvasCamera; }
	}

	public RectTransform CoreCanvasTransform
	{
	    get { return _canvasTransform; }
	}

	public Vector2 CoreCanvasSizeDelta
	{
		get { return _canvasTransform.sizeDelta; }
	}

    public Vector2 TransformScreenDeltaToCanvas(Vector2 delta)
    {

        // Blends the width and height ratios the way MatchWidthOrHeight does. Example: reference
        // 1080x1920, screen 540x960 and match 0.5 give lerp(2, 2, 0.5) = 2, so (10,0) becomes
        // (20,0). Other match modes log an error and return the delta unchanged.
        if (this._canvasScaler.screenMatchMode == CanvasScaler.ScreenMatchMode.MatchWidthOrHeight)
            return delta *  Mathf.Lerp(_canvasScaler.referenceResolution.x / Screen.width, _canvasScaler.referenceResolution.y / Screen.height, _canvasScaler.matchWidthOrHeight);
        Debug.LogError("Trying to transform a screen delta for an unsupported canvas type.");
        return delta;
    }
}
