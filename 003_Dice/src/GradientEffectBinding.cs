/*
 * Binds a Color[] to the required UIGradientEffect, with element 0 as the top colour and element 1
 * as the bottom. Any other value paints both white. It then dirties the Graphic's vertices so the
 * change is redrawn.
 */
using UnityEngine;
using RentaFen;

[RequireComponent(typeof(UIGradientEffect))]
public class GradientEffectBinding : PropertyBinding {
	private UIGradientEffect _effect;

	protected override void Start()
	{
		_effect = GetComponent<UIGradientEffect>();
		base.Start ();
	}

	protected override void ReceiveValue(object val)
	{
		var colors = val as Color[];
		if (colors == null)
		{
			_effect.ColorTop = Color.white;
			_effect.ColorBottom = Color.white;
		}
		else
		{
			_effect.ColorTop = colors [0];
			_effect.ColorBottom = colors [1];
		}
		GetComponent<UnityEngine.UI.Graphic>().SetVerticesDirty();
	}
}
