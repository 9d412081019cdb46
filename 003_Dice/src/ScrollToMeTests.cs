/*
 * Activates a test view and waits a second. It then enables each ScrollToMe target in turn and
 * waits until the vertical offset of its bounds center, in the midline's local space, is at most
 * 0.5 before moving on.
 */
using UnityEngine;
using System.Collections;

using RentaFen;

public class ScrollToMeTests : MonoBehaviour
{
	public GameObject testView;
	public ScrollToMe[] targets;
	public RectTransform midline;

	private IEnumerator Start()
	{
		yield return null;
		
		testView.SetActive(true);
		yield return new WaitForSeconds(1f);

		for (int i = 0; i < targets.Length; ++i)
		{
			targets[i].enabled = true;
			yield return new WaitWhile(() => { return CalcOffsetFromMidline(targets[i]) > 0.5f; });
		}

		testView.SetActive(false);

		IntegrationTest.Pass();
	}

	private float CalcOffsetFromMidline(ScrollToMe target)
	{
		RectTransform targetRt = target.GetComponent<RectTransform>();
		var bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(midline, targetRt);
		return Mathf.Abs(bounds.center.y);
	}
}
