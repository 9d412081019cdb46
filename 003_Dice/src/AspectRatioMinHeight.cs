/*
 * Sets the LayoutElement's minimum height from the RectTransform's width divided by an aspect
 * ratio, plus a fixed extra height. It adds a LayoutElement if none exists, and updates once in
 * Start or every frame when _runOnce is false.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (RectTransform))]
public class AspectRatioMinHeight : MonoBehaviour
{
	[SerializeField] private float _aspectRatio = 1f;
	[SerializeField] private float _addHeight = 0f;
	[SerializeField] private bool _runOnce = true;
	private RectTransform _rectTransform;
	private LayoutElement _layoutElement;

	private void Start()
	{
		_rectTransform = gameObject.GetComponent<RectTransform>();
		_layoutElement = gameObject.GetComponent<LayoutElement>();
		if (_layoutElement == null)
		{
			_layoutElement = gameObject.AddComponent<LayoutElement>();
		}
		if (_runOnce)
		{
			UpdateMinHeight();
		}
	}

	private void Update()
	{
		if (!_runOnce)
		{
			UpdateMinHeight();
		}
	}

	private void UpdateMinHeight()
	{
		// A ratio of zero or less would divide by zero, so the height is then left unchanged.
		if (_rectTransform != null && _layoutElement != null && _aspectRatio > 0f)
		{
			// Example: width 300, ratio 1.5 and _addHeight 20 give 300 / 1.5 + 20 = 220.
			_layoutElement.minHeight = (_rectTransform.rect.width / _aspectRatio) + _addHeight;
		}

	}
}
