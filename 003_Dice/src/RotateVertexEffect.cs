/*
 * Rotates every vertex of a UI graphic by rot degrees about axis through rotateOrigin, working in
 * effectParent space, and replaces the mesh with the result.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RotateVertexEffect : MojoVertexEffect
{
	public Vector3 rotateOrigin;
	public Vector3 axis;
	public float rot;
	
	List<UIVertex> 	origVertices = new List<UIVertex>();
	List<UIVertex> vertices = new List<UIVertex>();

	public override void ModifyMesh(VertexHelper vh)
	{
		origVertices.Clear();
		vh.GetUIVertexStream(origVertices);
		
		vertices.Clear();
		vertices.AddRange(origVertices);
		
		Quaternion q = Quaternion.AngleAxis(rot, axis);
		
		for (int i=0; i<origVertices.Count; i++)
		{
			Vector3 p = TransformToEffectSpace(origVertices[i].position);
			// Shifting to the origin and back makes the turn happen about rotateOrigin. For
			// example, origin (100,0,0), point (200,0,0) and 90° about z give (100,100,0).
			p -= rotateOrigin;
			
			p = q * p;
			
			p += rotateOrigin;
			
			UIVertex v = vertices[i];
			v.position = TransformToLocalSpace(p);
			vertices[i] = v;
		}
		
		vh.Clear();
		
		vh.AddUIVertexTriangleStream(vertices);
	}
}
