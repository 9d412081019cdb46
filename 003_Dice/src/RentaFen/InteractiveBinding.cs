/*
 * Sets the interactable flag of a Selectable on the same object from a bound boolean, optionally
 * inverted.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RentaFen
{
	public class InteractiveBinding : PropertyBinding
	{
		[Tooltip("Should the boolean value of the bound property be reversed, such that false means active and true means inactive?")]
		public bool inverse = false;

		protected override void Start ()
		{
			base.Start ();
		}

		protected override void ReceiveValue (object val)
		{
			Selectable selectable = GetComponent<Selectable>();
			if (selectable == null) {
				Debug.LogWarning("InteractiveBinding is attached to an object that does not have a Selectable component on it to bind with", this);
			} else {
				// The value must be a boxed bool; null or any other type makes this cast throw.
				bool result = (bool)val;
				if (inverse) {
					result = !result;
				}
				selectable.interactable = result;
			}
		}
	}
}
