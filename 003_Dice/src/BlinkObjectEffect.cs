/*
 * Flips the active state of each listed object every _blinkInterval seconds. When this component
 * is disabled, it turns them all back on so none are left hidden.
 */
using UnityEngine;

public class BlinkObjectEffect : MonoBehaviour
{
	[SerializeField] protected GameObject[] _blinkObjects;
	[SerializeField] protected float _blinkInterval = 1f;
	protected float _timer;

	protected void Update()
	{
		_timer += Time.deltaTime;

		if (_timer >= _blinkInterval)
		{
			// Resets to zero, so any time past the interval is dropped rather than carried over.
			_timer = 0;
			ToggleObjectActive();
		}
	}

	protected void OnDisable()
	{
		foreach (var blinkObject in _blinkObjects)
		{
			if (blinkObject != null)
			{
                blinkObject.SetActive(true);
            }
		}
	}

	public virtual void ToggleObjectActive()
	{
		if (_blinkObjects != null)
		{
			foreach (var blinkObject in _blinkObjects)
			{
				if (blinkObject != null)
				{
					blinkObject.SetActive(!blinkObject.activeSelf);
				}
			}
		}
	}
}
