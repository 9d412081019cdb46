/*
 * While enabled, it cycles the sibling Image's sprite through _frames at _framesPerSecond and
 * loops back to the first frame; disabling stops the loop.
 */
using UnityEngine;
using System.Collections;

public class ImageAnimator : MonoBehaviour
{
	[SerializeField]
	private Sprite[] _frames;

	[SerializeField]
	private float _framesPerSecond;

	private void OnEnable()
	{
		StartCoroutine(Run());
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}

	private IEnumerator Run()
	{
		// If there are no frames or the rate is zero or negative, the coroutine ends at once and
		// the sprite is left unchanged.
		if (_frames != null && _frames.Length > 0 && _framesPerSecond > 0f)
		{
			var img = GetComponent<UnityEngine.UI.Image>();
			var period = 1f / _framesPerSecond;
			var index = 0;

			while (true) {
				// The first swap comes one period after enabling: at 4 fps, frame 0 appears at
				// 0.25 s.
				yield return new WaitForSeconds(period);
				img.sprite = _frames[index++];
				if (index == _frames.Length)
				{
					index = 0;
				}
			}
		}
	}
}
