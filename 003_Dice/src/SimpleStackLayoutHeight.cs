/*
 * Gives an object a fixed height for SimpleStackLayout and marks every enclosing stack dirty when
 * enabled, when disabled, or when its laid-out height differs from that height.
 */
using UnityEngine;

public class SimpleStackLayoutHeight : MonoBehaviour
{
	[SerializeField]
	private float _height;

	public float LayedOutHeight
	{
		get;
		set;
	}

	public float Height
	{
		get
		{
			return _height;
		}
	}

	void OnEnable()
	{
		MarkDirty();
	}

	void OnDisable()
	{
		MarkDirty();
	}

	void Update()
	{
		if (LayedOutHeight != _height)
		{
			MarkDirty();
		}
	}

	void MarkDirty()
	{
		// This includes the object itself and all its ancestors, so nested stacks each lay out
		// again.
		var stackLayouts = GetComponentsInParent<SimpleStackLayout>();
		foreach (var stackLayout in stackLayouts)
		{
			stackLayout.DirtyLayout();
		}
	}
}
