/*
 * Stacks its direct children downward from y = 0 and sets its own height to their total. Each
 * child's height is the sum of every SimpleStackLayoutHeight on it and its descendants. Layout
 * runs in LateUpdate only when marked dirty, either by a change in child count or by a DirtyLayout
 * call.
 */
using UnityEngine;
using TorneVik.Common;

public class SimpleStackLayout : MonoBehaviour
{
	[SerializeField]
	private float _spacing;

	private bool _isLayoutDirty;
	private int _previousChildCount;

	public void DirtyLayout()
	{
		_isLayoutDirty = true;
	}

	void Update()
	{
		if (transform.childCount != _previousChildCount)
		{
			_isLayoutDirty = true;
			_previousChildCount = transform.childCount;
		}
	}

	void LateUpdate()
	{
		if (_isLayoutDirty)
		{
			_isLayoutDirty = false;
			Layout();
		}
	}

	void Layout()
	{
		var y = 0.0f;
		var height = 0.0f;

		for (var idx = 0; idx < transform.childCount; ++idx)
		{
			var child = transform.GetChild(idx);
			var childHeight = 0.0f;
			// Nested markers are summed too, so a child holding heights of 40 and 20 takes 60, and
			// the next child starts 60 lower.
			foreach (var stackHeight in child.GetComponentsInChildren<SimpleStackLayoutHeight>())
			{
				childHeight += (float)stackHeight.Height;
			}

			var childRect = child.GetComponent<RectTransform>();
			childRect.anchoredPosition = new Vector2(0, y);
			y -= childHeight;
			height += childHeight;

			// Records the summed height on the child's own marker, which compares it with its
			// Height each frame.
			var definedHeight = child.GetComponent<SimpleStackLayoutHeight>();
			if (definedHeight != null)
			{
				definedHeight.LayedOutHeight = (float)childHeight;
			}
		}

		var rect = GetComponent<RectTransform>();
		rect.sizeDelta = new Vector2(rect.sizeDelta.x, height);
	}
}
