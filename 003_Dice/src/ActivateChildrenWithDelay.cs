/*
 * Whenever this object is enabled, it hides every child. After delaySeconds it turns all of them
 * back on in a single frame, starting with the last child.
 */
using UnityEngine;
using System.Collections;

public class ActivateChildrenWithDelay : MonoBehaviour
{
	public float delaySeconds = 0.0f;

	protected virtual void OnEnable()
	{
		for (var i = 0; i < transform.childCount; ++i)
		{
			transform.GetChild(i).gameObject.SetActive(false);
		}
		StartCoroutine(ActivateChildren());
	}

	protected IEnumerator ActivateChildren()
	{
		yield return new WaitForSeconds(delaySeconds);
		for (var i = transform.childCount - 1; i >= 0; --i)
		{
			transform.GetChild(i).gameObject.SetActive(true);
		}
	}
}
