using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace RentaFen
{
	/// <summary>
	/// A two-way slider binding; the system will push changes when the slider value changes or editing is complete to bound objects.
	/// </summary>
	[RequireComponent(typeof(UnityEngine.UI.Slider))]
	public class SliderBinding : PropertyBinding, ISubmitHandler, IDeselectHandler
	{
		private Slider slider;

		protected override void Start()
		{
			slider = GetComponent<Slider>();
			base.Start();
		}

		protected override void OnBound ()
		{
			// Subscribed only after binding, so the initial value set in ReceiveValue is not sent
			// back.
			slider.onValueChanged.AddListener(OnSliderValueChanged);
		}

		protected override void ReceiveValue (object val)
		{
			float value = val != null ? System.Convert.ToSingle(val) : 0f;
			// Setting the value fires onValueChanged, which sends it back to the view model.
			slider.value = value;
		}

		public override void CommitChanges ()
		{
			base.CommitChanges ();
			// Commits through the same path as submit.
			OnSubmit(null);
		}

		/// <summary>
		/// Unity event trigger; called when editing is finished (i.e. pressing return or tabbing away).
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnSubmit(BaseEventData eventData)
		{
			SendValue(slider.value);
		}

		/// <summary>
		/// Unity event trigger; called when focus is lost.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnDeselect(BaseEventData eventData)
		{
			SendValue(slider.value);
		}

		private void OnSliderValueChanged(float newValue)
		{
			// Every drag step is pushed, besides submit and deselect.
			SendValue(newValue);
		}
	}
}
