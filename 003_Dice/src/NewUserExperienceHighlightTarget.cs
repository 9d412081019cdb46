#define DEBUG_NUX

using UnityEngine;
using UnityEngine.UI;
#if DEBUG_NUX
#endif

using TorneVik.Common;

[RequireComponent(typeof(RectTransform))]
public class NewUserExperienceHighlightTarget : MonoBehaviour
{
    [SerializeField]
    private string _highlightTarget = string.Empty;
    [SerializeField]
    private ScrollRect _associatedScrollRect;

    private NewUserExperienceManager _NUXManager;
    private bool _registeredWithManager;
    private RectTransform _rectTransform;

    private bool isPaused = false;

    void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();

        if (string.IsNullOrEmpty(_highlightTarget))
        {
            _highlightTarget = gameObject.name;
        }
    }

    // Use this for initialization
    void Start()
    {
        _NUXManager = CommonServiceFactory.GetService<NewUserExperienceManager>();
        if (_NUXManager != null && gameObject.activeInHierarchy && !_registeredWithManager)
        {
            _NUXManager.AddHighlightTargetTransform(_highlightTarget, _rectTransform);

            if (_associatedScrollRect == null)
            {
                _associatedScrollRect = GetComponentInParent<ScrollRect>();
            }

            if (_associatedScrollRect != null)
            {
                _NUXManager.AddHighlightTargetScrollRect(_highlightTarget, _associatedScrollRect);
            }
            _registeredWithManager = true;
        }
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        isPaused = !hasFocus;
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        isPaused = pauseStatus;
    }

    void OnEnable()
    {
        if (_NUXManager != null && !_registeredWithManager)
        {
            _NUXManager.AddHighlightTargetTransform(_highlightTarget, _rectTransform);

            if (_associatedScrollRect != null)
            {
                _NUXManager.AddHighlightTargetScrollRect(_highlightTarget, _associatedScrollRect);
            }

            _registeredWithManager = true;
        }
    }

    void OnDisable()
    {
        if (!isPaused && _NUXManager != null && _registeredWithManager)
        {
            _NUXManager.RemoveHighlightTargetTransform(_highlightTarget);

            if (_associatedScrollRect != null)
            {
                _NUXManager.RemoveHighlightTargetScrollRect(_highlightTarget);
            }
            _registeredWithManager = false;
        }
    }
}
