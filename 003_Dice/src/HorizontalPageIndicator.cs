/*
 * Drives one page indicator's highlight object. The object is hidden in Awake, and IsPageActive
 * shows or hides it. With no object assigned, the property only stores the flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class HorizontalPageIndicator : MonoBehaviour {
	[TooltipAttribute("The object to be activated when the page this item pertains to is active")]
	[SerializeField] private GameObject _selectedObject;
	private bool _isPageActive;

	private void Awake()
	{
		if (_selectedObject != null)
		{
			_selectedObject.SetActive(false);
		}
	}
	//if true, enables the _selectedObject provided
	public bool IsPageActive{
		get {
			return _isPageActive;
		}
		set {
			_isPageActive = value;
			
			if (_selectedObject != null)
			{
				_selectedObject.SetActive (_isPageActive);
			}
		}
	}
}
