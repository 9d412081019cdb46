/*
 * Applies a float value as the alpha of the sibling TextMeshPro text colour and keeps its RGB
 * unchanged.
 */
using UnityEngine;
using TMPro;

namespace RentaFen
{
	public class TextMeshProAlphaBinding : PropertyBinding
	{
		TextMeshProUGUI textComponent;

		protected override void Start ()

		{
			textComponent = GetComponent<TextMeshProUGUI>();
			if (textComponent == null)
			{
				Debug.LogWarning("Binding has no text mesh pro component to operate on - will be ignored", this);
			}
			base.Start ();
		}

		protected override void ReceiveValue (object val)
		{
			// Only a boxed float matches, so ints, doubles and nulls are ignored.
			if (val is float && textComponent != null) 
			{
				textComponent.color = new Color(textComponent.color.r, textComponent.color.g, textComponent.color.b, (float)val);
			}
		}
	}
}
