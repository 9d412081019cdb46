/*
 * Scrolls a ScrollRect to its top or bottom whenever the content's child count changes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScrollToNewContentVertical : MonoBehaviour 
{
	[SerializeField]
	private ScrollRect _scrollRect;
	
	[SerializeField]
	private bool _newContentAtTop = false;

	private int _previousNumChildren;

	private void LateUpdate()
	{
		if (_scrollRect != null && _scrollRect.content.childCount != _previousNumChildren)
		{
			_previousNumChildren = _scrollRect.content.childCount;
			StartCoroutine(ScrollToContent());
		}
	}
	
	private IEnumerator ScrollToContent()
	{
		// Waiting a frame lets layout settle first; since the count starts at 0, existing children
		// trigger a scroll at startup.
		yield return null;
		
		if (_newContentAtTop)
		{
			_scrollRect.verticalNormalizedPosition = 1f;
		}
		else
		{
			_scrollRect.verticalNormalizedPosition = 0f;
		}
	}
}
