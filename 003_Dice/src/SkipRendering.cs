/*
 * Empties the mesh of the attached UI graphic while enabled, so nothing is drawn.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkipRendering : BaseMeshEffect 
{

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!enabled)
            return;
 
        vh.Clear();

    }
}
