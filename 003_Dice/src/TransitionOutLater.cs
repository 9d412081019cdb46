/*
 * Each time this object is enabled, it waits delaySeconds and then transitions its ViewModel out.
 * If raiseMessageOnOut is set, that method name is also sent up the hierarchy.
 */
using UnityEngine;
using System.Collections;
using RentaFen;

[RequireComponent (typeof(ViewModel))]
public class TransitionOutLater : MonoBehaviour
{
	public string raiseMessageOnOut;
	public float delaySeconds = 5f;

	void OnEnable()
	{
		StartCoroutine(TransitionOutDeferred());
	}

	IEnumerator TransitionOutDeferred()
	{
		yield return new WaitForSeconds(delaySeconds);
		var vm  = GetComponent<ViewModel>();
		if (null != vm && vm.gameObject.activeInHierarchy)
		{
			vm.TransitionOut();

			if (!string.IsNullOrEmpty(raiseMessageOnOut))
			{
				// DontRequireReceiver means it is not an error when no object handles the message.
				SendMessageUpwards(raiseMessageOnOut, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
