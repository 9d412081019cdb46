/*
 * Each time the object is enabled, it waits timeBeforeFade seconds, then fades the required
 * Graphic to transparent over fadeDuration seconds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

[RequireComponent(typeof(Graphic))]
public class GraphicFadeOut : MonoBehaviour
{
	private Graphic _graphic;

	[SerializeField]
	private float fadeDuration = 2;
	[SerializeField]
	private float timeBeforeFade = 1;

	private void Awake()
	{
		_graphic = GetComponent<Graphic>();	
	}
	
	private void OnEnable()
	{
		StartCoroutine(FadeOut(timeBeforeFade));
	}
	
	private IEnumerator FadeOut(float waitTime)
	{
		// Both the delay and the fade (ignoreTimeScale false) run on scaled time, so a
		// Time.timeScale of 0 stops them.
		yield return new WaitForSeconds(waitTime);
		 _graphic.CrossFadeAlpha(0, fadeDuration, false);
	}
}
