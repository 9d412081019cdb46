using UnityEngine;

// Play a particular animation state each time this object enables

[RequireComponent (typeof(Animator))]
public class ReanimateOnEnable : MonoBehaviour
{
	public string stateName;

	protected virtual void OnEnable()
	{
		GetComponent<Animator>().Play(stateName, -1, 0f);
	}
}
