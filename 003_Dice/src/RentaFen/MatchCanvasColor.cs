using UnityEngine;
using UnityEngine.UI;

namespace RentaFen
{
	/// <summary>
	/// Copies the other Image's color every frame after Update, so color animations on it show here
	/// the same frame.
	/// </summary>
	[RequireComponent(typeof (CanvasRenderer))]
	public class MatchCanvasColor : MonoBehaviour
	{
		public Image otherRenderer;

		private Image thisRenderer;

		// Use this for initialization
		void Start()
		{
			thisRenderer = GetComponent<Image>();
		}

		// Update is called once per frame
		void LateUpdate()
		{
			// With no source set, this Image keeps its own color.
			if (otherRenderer != null)
			{
				thisRenderer.color = otherRenderer.color;
			}
		}
	}
}
