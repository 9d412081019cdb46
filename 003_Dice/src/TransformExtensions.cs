/*
 * Enumerates a transform's direct children in index order and counts those active in the
 * hierarchy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class TransformExtensions
{
	public static IEnumerable<Transform> Children(this Transform transform)
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			yield return transform.GetChild(i);
		}
	}

	public static int ActiveChildCount(this Transform transform)
	{
		int numberActive = 0;
		var numberOfChildren = transform.childCount;
		for (int i = 0; i < numberOfChildren; i++)
		{
			// activeInHierarchy also requires active parents, so under an inactive parent the
			// count is 0.
			if (transform.GetChild(i).gameObject.activeInHierarchy)
			{
				numberActive++;
			}
		}
		
		return numberActive;
	}
}
