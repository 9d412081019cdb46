// Stand-in for the game engine's UnityEngine.LayerMask and RaycastHit (plain values; the engine's built-in layer names).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] _names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        [SerializeField] private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < _names.Length ? _names[layer] ?? string.Empty : string.Empty;
        }

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(_names, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }

        public Transform transform
        {
            get { return (object)collider == null ? null : collider.transform; }
        }
    }
}
