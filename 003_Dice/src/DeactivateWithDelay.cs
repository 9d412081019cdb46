/*
 * Each time this object is enabled, it schedules switching itself off again after _delaySeconds of
 * scaled game time.
 */
using UnityEngine;
using System.Collections;

public class DeactivateWithDelay : MonoBehaviour
{
	[SerializeField]
	private float _delaySeconds = 0.0f;

	private void OnEnable()
	{
		StartCoroutine(Activate());
	}

	private IEnumerator Activate()
	{
		yield return new WaitForSeconds(_delaySeconds);
		gameObject.SetActive(false);
	}
}
