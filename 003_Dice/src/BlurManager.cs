/*
 * Fades the alpha of a UI Image between 0 and 1 and is reached through a static Instance set in
 * Awake. EnableBlurTransition activates the object, stops any fade still running and starts
 * BlurCoroutine. BlurCoroutine lerps from the current alpha to the target and deactivates the
 * object after a fade to 0. The object starts hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BlurManager : MonoBehaviour
{
    public static BlurManager Instance { get; private set; }

    [SerializeField] private Image _blurPanel;
    [SerializeField] private float _defaultTransitionBlurTime;
    [SerializeField] private float _defaultTransitionDeblurTime;

    public float BlurAlpha
    {
        get { return _blurPanel.color.a; }
        // Rebuilds the color from the current RGB so that only alpha changes.
        private set { _blurPanel.color = new Vector4(_blurPanel.color.r, _blurPanel.color.g, _blurPanel.color.b, value); }
    }

    private bool _transitioning;
    private Coroutine _blurCoroutine;

    void Awake()
    {
        Instance = this;
        ToggleGameObject(false);
    }

    public void EnableBlurTransition(bool toBlur, float transitionTime = -1f)
    {
        // Zero, negative and the -1 default all fall back to the serialized time for that
        // direction.
        if (transitionTime <= 0)
        {
            if (toBlur) { transitionTime = _defaultTransitionBlurTime; }
            else { transitionTime = _defaultTransitionDeblurTime; }
        }

        // Stopping the old fade lets a new call reverse one mid-way. The new fade starts from
        // whatever alpha was reached.
        if (_transitioning)
        {
            StopCoroutine(_blurCoroutine);
            _blurCoroutine = null;
        }

        // Activation comes first because Unity cannot start a coroutine on an inactive GameObject.
        ToggleGameObject(true);

        _blurCoroutine = StartCoroutine(BlurCoroutine(toBlur, transitionTime));
    }

    private IEnumerator BlurCoroutine(bool toBlur, float transitionTime)
    {
        _transitioning = true;

        var startTime = Time.time;
        float elapsedTime = 0f;

        float startAlpha = BlurAlpha;
        float endAlpha = toBlur ? 1 : 0;

        // elapsedTime updates after the check, so the last frame has t ≥ 1 and Lerp clamps it to
        // the exact end alpha. For example, with a time of 0.5 and a frame at 0.6, t is 1.2 and is
        // clamped to 1.
        while (elapsedTime < transitionTime)
        {
            elapsedTime = Time.time - startTime;
            BlurAlpha = Mathf.Lerp(startAlpha, endAlpha, elapsedTime / transitionTime);

            yield return null;
        }

        // Only a fade to clear hides the object; a blur stays visible.
        if (!toBlur)
        {
            ToggleGameObject(false);
        }

        _blurCoroutine = null;
        _transitioning = false;
    }

    private void ToggleGameObject(bool shouldEnable)
    {
        gameObject.SetActive(shouldEnable);
    }
}
