/*
 * Shows text toasts stacked upward from the bottom of a canvas. ShowToast loads the Mojo.Toast
 * prefab if needed, places a copy above the toasts counted in numActiveToasts, sets its text and
 * transitions it in. It then starts ExpireToast, which removes the toast after five seconds and
 * decrements the count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace RentaFen
{
	public class Toaster : MonoBehaviour, IToaster
	{
		GameObject toastPrefab;
		int numActiveToasts = 0;

		void Start()
		{
			toastPrefab = Resources.Load<GameObject>("Mojo.Toast");
		}

		public Canvas ToastCanvas
		{
			get;
			set;
		}
		
		public void ShowToast(string text)
		{
			if (ToastCanvas == null)
			{
				ToastCanvas = FindObjectOfType<Canvas>();
			}
			if (toastPrefab == null)
			{
				toastPrefab = Resources.Load<GameObject>("Mojo.Toast");
			}
			GameObject toastObject = Instantiate(toastPrefab);
			toastObject.transform.SetParent(ToastCanvas.transform, false);
			RectTransform canvasRect = ToastCanvas.GetComponent<RectTransform>();
			RectTransform toastRect = toastObject.GetComponent<RectTransform>();

			// Each active toast adds one toast height plus 4 units. With a 40-unit-high toast and
			// two active, y = 30 + 2 × 44 = 118.
			float y = 30.0f + numActiveToasts * (toastRect.rect.height + 4.0f);
			toastRect.position = new Vector2(canvasRect.rect.width * 0.5f, -toastRect.rect.min.y + y);
			toastRect.anchoredPosition = new Vector2(0.0f, toastRect.anchoredPosition.y);
			
			ToastViewModel toastViewModel = toastObject.GetComponent<ToastViewModel>();
			toastViewModel.Text = text;
			toastViewModel.Transition(null, false);
			
			StartCoroutine(ExpireToast(toastViewModel));
			
			++numActiveToasts;
		}
	
		private IEnumerator ExpireToast(ViewModel toastViewModel)
		{
			var origScene = SceneManager.GetActiveScene();
			int origIndex = origScene.buildIndex;
			yield return new WaitForSeconds(5);
			// The toast is transitioned out and destroyed only if the same scene is still active
			// after the wait, but the count drops either way.
			if (SceneManager.GetActiveScene().buildIndex == origIndex)
			{
				// don't bother with this if the target scene is leaving
				toastViewModel.TransitionOut(false);
				while (toastViewModel.IsTransitioning)
				{
					yield return null;
				}
				Destroy(toastViewModel.gameObject);
			}
			--numActiveToasts;
		}
	}
}
