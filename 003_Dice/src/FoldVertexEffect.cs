/*
 * Folds a UI graphic along the horizontal line y = halfY in effectParent space. Either the part
 * above the line (isFrom) or the part below it is turned by rot degrees about the x axis through
 * that line. When the mesh is a single six-vertex quad crossing the line, ModifyMesh first cuts it
 * into two quads there, so the bend falls on an edge. The changed stream then replaces the mesh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FoldVertexEffect : MojoVertexEffect
{
	public float halfY;
	public float rot;
	public bool isFrom;
	
	List<UIVertex> 	origVertices = new List<UIVertex>();
	List<UIVertex> vertices = new List<UIVertex>();

	public override void ModifyMesh(VertexHelper vh)
	{
		// The crease height in this graphic's local space, where the quad's vertex positions are
		// compared.
		Vector3 splitPoint = TransformToLocalSpace(new Vector3(0, halfY, 0));
		
		origVertices.Clear();
		vh.GetUIVertexStream(origVertices);
		
		if (origVertices.Count == 6)
		{
			UIVertex q1 = origVertices[0];
			if (q1.position.y < splitPoint.y)
			{
				UIVertex q3 = origVertices[2];
				if (q3.position.y > splitPoint.y)
				{
					UIVertex v1 = origVertices[1];
					v1.color = origVertices[0].color;
					v1.normal = origVertices[0].normal;
					v1.tangent = origVertices[0].tangent;
					
					Vector2 t0 = origVertices[0].uv0;
					Vector2 t1 = origVertices[1].uv0;
					// Fraction of the way along edge 0→1 where the cut lies. For example, y values
					// -50 and 50 with the cut at 10 give 0.6.
					v1.uv0 = Vector2.Lerp (t0, t1, (splitPoint.y - origVertices[0].position.y) / (origVertices[1].position.y - origVertices[0].position.y));

					Vector2 t2 = origVertices[0].uv1;
					Vector2 t3 = origVertices[1].uv1;
					v1.uv1 = Vector2.Lerp (t2, t3, (splitPoint.y - origVertices[0].position.y) / (origVertices[1].position.y - origVertices[0].position.y));

					v1.position = new Vector3 (origVertices[0].position.x, splitPoint.y, origVertices[0].position.z);

					UIVertex v3 = origVertices[2];
					UIVertex v4 = origVertices[4];
					v3.color = v4.color;
					v3.normal = v4.normal;
					v3.tangent = v4.tangent;
					v3.uv0 = new Vector2 (v4.uv0.x, v1.uv0.y);
					v3.uv1 = new Vector2 (v4.uv1.x, v1.uv1.y);

					v3.position = new Vector3 (v4.position.x, splitPoint.y, v4.position.z);
					
					
					// Two quads of six vertices each, joined along the cut line.
					vertices = new List<UIVertex>(12);
					vertices.Add(origVertices[0]);
					vertices.Add(v1);
					vertices.Add(v3);
					vertices.Add(v3);
					vertices.Add(origVertices[4]);
					vertices.Add(origVertices[0]);

					vertices.Add(v1);
					vertices.Add(origVertices[1]);
					vertices.Add(origVertices[2]);
					vertices.Add(origVertices[2]);
					vertices.Add(v3);
					vertices.Add(v1);
					origVertices = new List<UIVertex>(vertices);
				}
			}
		}
		
		vertices.Clear();
		vertices.AddRange(origVertices);
		
		for (int i=0; i<origVertices.Count; i++)
		{
			UIVertex c = origVertices[i];
			Vector3 p = TransformToEffectSpace(c.position);
			
			// Strict comparisons leave vertices lying on the crease unmoved.
			bool apply = (isFrom ? (p.y > halfY) : (p.y < halfY));

			if (apply)
			{
				p.y -= halfY;
				
				Quaternion q = Quaternion.AngleAxis(-rot, Vector3.right);
				p = q * p;
				
				p.y += halfY;
				
				c.position = TransformToLocalSpace(p);
				
				vertices[i] = c;
			}
		}

		vh.Clear();
		
		vh.AddUIVertexTriangleStream(vertices);
	}
}
