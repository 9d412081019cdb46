/*
 * Binds a UI Toggle both ways. It sets isOn from incoming values and sends isOn back on click, on
 * submit, on deselect and on commit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using RentaFen;

namespace RentaFen
{
	[RequireComponent(typeof(Toggle))]
	public class ToggleBinding : PropertyBinding, IPointerClickHandler, ISubmitHandler, IDeselectHandler
	{
		Toggle toggle;
		
		public bool deselectOnTap = true;
		
		protected override void Start()
		{
			toggle = GetComponent<Toggle>();
			base.Start();
		}
		
		protected override void ReceiveValue(object val)
		{
			// Convert.ToBoolean treats non-zero numbers as true and parses "True" or "False"
			// strings; null gives false.
			bool isOn = val != null ? Convert.ToBoolean(val) : false;
			toggle.isOn = isOn;
		}
		
		public override void CommitChanges ()
		{
			base.CommitChanges ();
			OnSubmit(null);
		}
		
		public void OnSubmit(UnityEngine.EventSystems.BaseEventData eventData)
		{
			SendValue(toggle.isOn);
		}
		
		public void OnDeselect(BaseEventData eventData)
		{
			SendValue(toggle.isOn);
		}
		
		public void OnPointerClick(PointerEventData eventData)
		{
			// When deselectOnTap is false, a tap forces the toggle on before sending, so it always
			// reports true.
			if(!deselectOnTap) toggle.isOn=true;
			
			SendValue(toggle.isOn);
		}
	}
}
