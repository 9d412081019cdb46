/*
 * Every LateUpdate, sets the RectTransform height to the layout group's preferred height plus
 * additionalHeight and keeps the width.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForceLayoutHeight : MonoBehaviour 
{
	public VerticalLayoutGroup layout;
	public RectTransform rectTransform;
	public float additionalHeight = 0.0f;

	void LateUpdate () 
	{
		var currSizeDelta = rectTransform.sizeDelta;
		if( currSizeDelta.y != layout.preferredHeight)
		{
			rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, layout.preferredHeight + additionalHeight);
		}
	}
}
