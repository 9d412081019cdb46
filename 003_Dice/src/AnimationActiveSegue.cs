/*
 * Plays an entry animation state each time the object is enabled, then plays an exit state after a
 * delay and deactivates the object once the exit has had time to run.
 */
using UnityEngine;
using System.Collections;

public class AnimationActiveSegue : MonoBehaviour
{
	[SerializeField]
	private Animator _animationController;

	[SerializeField]
	private string _onEnableAnimationState = string.Empty;

	[SerializeField]
	private string _onDisableAnimationState = string.Empty;

	[SerializeField]
	private float _disableDelayTime = 1f;

	[SerializeField]
	private float _disableAnimationTime = 0.5f;

	private void OnEnable()
	{
		// With no Animator assigned, neither animation plays and the object stays active.
		if (_animationController != null)
		{
			_animationController.Play(_onEnableAnimationState);
			StartCoroutine(DelayToDisable());
		}
	}

	private IEnumerator DelayToDisable()
	{
		yield return new WaitForSeconds(_disableDelayTime);
		_animationController.Play(_onDisableAnimationState);
		yield return new WaitForSeconds(_disableAnimationTime);
		gameObject.SetActive(false);
	}
}
