/*
 * Hides all children on enable, then switches them on one by one, periodSeconds apart, in forward
 * or reverse order. With 4 children at 0.25 s, the last child appears after 1 s.
 */
using UnityEngine;
using System.Collections;

public class SequencedChildActivate : MonoBehaviour
{
	public bool reverseOrder = false;

	public float periodSeconds = 0.25f;

	private void OnEnable()
	{
		for (var i = 0; i < transform.childCount; ++i)
		{
			transform.GetChild(i).gameObject.SetActive(false);
		}
		StartCoroutine(ActivateChildren());
	}

	private IEnumerator ActivateChildren()
	{
		if (reverseOrder)
		{
			for (var i = transform.childCount - 1; i >= 0; --i)
			{
				yield return new WaitForSeconds(periodSeconds);
				transform.GetChild(i).gameObject.SetActive(true);
			}
		}
		else
		{
			for (var i = 0; i < transform.childCount; ++i)
			{
				yield return new WaitForSeconds(periodSeconds);
				transform.GetChild(i).gameObject.SetActive(true);
			}
		}
	}
}
