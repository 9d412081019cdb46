/*
 * At Start, puts the required Toggle into the nearest ToggleGroup on this object or its parents.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class EnrollInToggleGroup : MonoBehaviour {
	void Start(){
		GetComponent<Toggle>().group = GetComponentInParent<ToggleGroup>();
	}
}
