using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class PlaceholderIcon : MonoBehaviour
{
	[SerializeField] private Text _placeholder;	            // the Text that activates/deactivates this Image for placeholders
	
	private Image _icon;	            // the component for setting the enabled state of the icon when placeholder enables/disables

	private void Start()
	{
		_icon = GetComponent<Image>();
	}
	
	/// <summary>
	/// The placeholder's enabled state is polled each frame because Text raises no event when it is
	/// toggled.
	/// </summary>
	private void Update()
	{
		// The write happens only on a mismatch, which avoids marking the Image dirty every frame.
		if (_placeholder != null && _placeholder.enabled != _icon.enabled)
		{
			_icon.enabled = _placeholder.enabled;
		}
	}
}
