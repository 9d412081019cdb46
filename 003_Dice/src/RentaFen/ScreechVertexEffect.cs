/*
 * Shears a UI graphic sideways. Each vertex, taken into effectParent space, moves along x in
 * proportion to its height above rootBottom, scaled by inclination, and isFrom reverses the
 * direction.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

namespace RentaFen
{
	public class ScreechVertexEffect : MojoVertexEffect
	{
		public float inclination;
		public bool isFrom;
		public float rootTop;
		public float rootBottom;
		public float rootHeight;
		public float rootHeightFourth;
		
		List<UIVertex> 	vertices = new List<UIVertex>();
		
		public override void ModifyMesh(VertexHelper vh)
		{
			if (vertices == null)
			{
				vertices = new List<UIVertex>();
			}
			vertices.Clear();
			vh.GetUIVertexStream(vertices);
			
			for (int i=0; i<vertices.Count; i++)
			{
				Vector3 p = TransformToEffectSpace(vertices[i].position);
		        float dy = p.y - rootBottom;
		        // For example, with rootHeight 200 and rootHeightFourth 50, a vertex 100 above
		        // rootBottom gets dx = -25. At inclination 1 it moves 25 left, or right if isFrom.
		        float dx = -rootHeightFourth * (dy / (float)rootHeight);
		        if (isFrom)
		        {
		        	dx = -dx;
		        }
		        p.x += (dx * inclination);
				UIVertex v = vertices[i];
				v.position = TransformToLocalSpace(p);
				vertices[i] = v;
			}
			
			vh.Clear();
			vh.AddUIVertexTriangleStream(vertices);
		}
	}
}
