/*
 * Waits Duration seconds of frame time, or until destroyed, then calls End without touching the
 * target.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;


namespace RentaFen
{
	public class EmptyAnimation : MojoAnimation
	{
		public override IEnumerator Run()
		{
			float elapsed = 0f;
			while (elapsed < Duration && !IsDestroyed)
			{
				elapsed += Time.deltaTime;
				yield return null;
			}
			End();
		}

	}
}
