/*
 * Horizontal drag element whose drag state and scroll lock follow a received boolean. _inverse
 * flips the mapping, and values that are not bool count as false.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameEditDrag : HorizontalElementDrag
{
	[SerializeField]
	private bool _inverse;

	protected override void Start () {
		base.Start ();
	}


	protected override void ReceiveValue(object val){
		bool topOffset = false;
		if (val is bool) {
			topOffset = (bool)val;
		}

		// Example: val true with _inverse off gives SetDragged(false) and _lockScroll true.
		if (_inverse) {
			SetDragged (topOffset);
			_lockScroll = !topOffset;
		} else {
			SetDragged (!topOffset);
			_lockScroll = topOffset;
		}
	}

}
