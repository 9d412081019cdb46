/*
 * Base for UI mesh effects whose math runs in effectParent's space. TransformToEffectSpace maps a
 * point from this RectTransform into effectParent, TransformToLocalSpace maps it back, and without
 * effectParent both return it unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class MojoVertexEffect : BaseMeshEffect
{
	public RectTransform effectParent;
	
	protected Vector3 TransformToLocalSpace (Vector3 p)
	{
		Vector3 p2;
		if (effectParent != null)
		{
			p2 = effectParent.TransformPoint(p);
			p2 = GetComponent<RectTransform>().InverseTransformPoint(p2);
		}
		else
		{
			p2 = p;
		}
		return p2;
	}

	protected Vector3 TransformToEffectSpace (Vector3 p)
	{
		Vector3 p2;
		if (effectParent != null)
		{
			p2 = GetComponent<RectTransform>().TransformPoint(p);
			p2 = effectParent.InverseTransformPoint(p2);
		}
		else
		{
			p2 = p;
		}
		return p2;
	}
}
