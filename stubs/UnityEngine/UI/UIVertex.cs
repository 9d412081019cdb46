// Stand-in for the game engine's UnityEngine.UIVertex: one vertex of a UI mesh (plain data).
namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;
    }
}
