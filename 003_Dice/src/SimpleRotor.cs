/*
 * Turns its object about the local Z axis while enabled, either smoothly at _degreesPerSecond or
 * in jumps of _discreteAngle spaced so that the average rate matches.
 */
using System.Collections;
using UnityEngine;
using TorneVik.Common;

public class SimpleRotor : MonoBehaviour
{
	[SerializeField]
	private float _degreesPerSecond;
	[SerializeField]
	private float _discreteAngle;

	void OnEnable()
	{
		StartCoroutine(Rotate());
	}

	void OnDisable()
	{
		StopAllCoroutines();
	}

	IEnumerator Rotate()
	{
		if (_discreteAngle != 0.0f)
		{
			// For example, 90-degree steps at 45 degrees per second wait 2 seconds between steps;
			// a negative angle steps the other way at the same pace.
			var period = Mathf.Abs(_discreteAngle) / _degreesPerSecond;
			while (true)
			{
				yield return new WaitForSeconds(period);
				transform.Rotate(0, 0, _discreteAngle);
			}
		}
		else
		{
			while (true)
			{
				yield return null;
				transform.Rotate(0, 0, _degreesPerSecond * Time.deltaTime);
			}
		}
	}
}
