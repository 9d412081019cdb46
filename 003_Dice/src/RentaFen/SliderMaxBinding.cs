using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace RentaFen
{
	/// <summary>
	/// A one-way binding that sets the slider's maximum value from the bound property.
	/// </summary>
	[RequireComponent(typeof(UnityEngine.UI.Slider))]
	public class SliderMaxBinding : PropertyBinding
	{
		private Slider slider;
		/// <summary>
		/// scaleFactor is not applied to the value.
		/// </summary>
		public float scaleFactor = 1.0f;
		
		protected override void Start()
		{
			slider = GetComponent<Slider>();
			base.Start();
		}

		protected override void ReceiveValue (object val)
		{
			// Null converts to 0, so a null value sets the maximum to 0.
			float value = System.Convert.ToSingle(val);
			slider.maxValue = value ;

		}
	}
}
