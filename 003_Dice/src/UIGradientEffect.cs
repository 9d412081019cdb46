/*
 * Paints a vertical two-color gradient on a UI graphic by rewriting vertex colors whenever the
 * mesh is rebuilt. Only a six-vertex stream, the two triangles of one quad, is handled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIGradientEffect : BaseMeshEffect {

    [SerializeField]
    private Color _colorTop;

    [SerializeField]
    private Color _colorBottom;

    public Color ColorTop {
        get {
            return _colorTop;
        }
        set {
            _colorTop = value;
        }
    }

    public Color ColorBottom {
        get {
            return _colorBottom;
        }
        set {
            _colorBottom = value;
        }
    }

    /// <summary>
    /// Modifies the mesh.
    /// </summary>
    /// <param name="vh">Vertex helper.</param>
    public override void ModifyMesh (VertexHelper vh) {

        List<UIVertex> vertices = new List<UIVertex> ();
        vh.GetUIVertexStream (vertices);

        // Any other vertex count leaves the helper untouched, so the graphic draws with its normal
        // colors.
        if (vertices.Count != 6) {
            Debug.LogWarning("UIGradientEffect is being used on something other than a Sprite with Simple slicing mode - this isn't supported and will be ignored - fix this!", this);
            return;
        }

        // In the quad's stream, indices 1, 2 and 3 are top corners and 0, 4 and 5 are bottom
        // corners.
        SetVertexColor (vertices, 0, _colorBottom);
        SetVertexColor (vertices, 1, _colorTop);
        SetVertexColor (vertices, 2, _colorTop);
        SetVertexColor (vertices, 3, _colorTop);
        SetVertexColor (vertices, 4, _colorBottom);
        SetVertexColor (vertices, 5, _colorBottom);

        // AddUIVertexTriangleStream clears the helper and rebuilds it from this list.
        vh.AddUIVertexTriangleStream (vertices);
    }

    private void SetVertexColor(List<UIVertex> vertices, int index, Color color) {
        // UIVertex is a struct, so it is copied, changed and written back into the list.
        UIVertex v = vertices[index];
        v.color = color;
        vertices[index] = v;
    }
}
