/*
 * Fades the required Graphic in from transparent each time the component is enabled. Alpha is
 * eased toward 1 with SmoothDamp once per frame over roughly _fadeInSeconds, then set to exactly
 * 1.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace Dice.Client {

	[RequireComponent(typeof(Graphic))]
	public class FadeInOnEnable : MonoBehaviour
	{
		[SerializeField] private float _fadeInSeconds = 0.5f;
		
		void OnEnable()
		{
			StartCoroutine(FadeIn());
		}
		
		private IEnumerator FadeIn()
		{
			Graphic g = GetComponent<Graphic>();
			
			float currentAlpha = 0.0f;
			float speed = 0.0f;
			
			Color c = g.color;
			c.a = currentAlpha;

			while (c.a < 1.0f)
			{
				currentAlpha = Mathf.SmoothDamp(currentAlpha, 1.0f, ref speed, _fadeInSeconds);

				c.a = currentAlpha;
				g.color = c;
				
				yield return null;
			}
			
			c.a = 1.0f;
			g.color = c;
		}
	}

}
