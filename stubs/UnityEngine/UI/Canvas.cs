// Stand-in for the game engine's Canvas, CanvasGroup and CanvasRenderer: plain state, nothing is
// drawn.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public sealed class Canvas : Behaviour
    {
        [field: SerializeField] public RenderMode renderMode { get; set; }
        [field: SerializeField] public Camera worldCamera { get; set; }
        [field: SerializeField] public float scaleFactor { get; set; } = 1f;
        [field: SerializeField] public float referencePixelsPerUnit { get; set; } = 100f;
        [field: SerializeField] public int sortingOrder { get; set; }

        /// <summary>True when no canvas above this one in the hierarchy is active and enabled.</summary>
        public bool isRootCanvas
        {
            get
            {
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var parentCanvas = t.GetComponent<Canvas>();
                    if (parentCanvas != null && parentCanvas.isActiveAndEnabled)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>No layout or rendering pass runs here, so there is nothing to bring up to date.</summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    [DisallowMultipleComponent]
    public sealed class CanvasGroup : Behaviour
    {
        [field: SerializeField] public float alpha { get; set; } = 1f;
        [field: SerializeField] public bool interactable { get; set; } = true;
        [field: SerializeField] public bool blocksRaycasts { get; set; } = true;
        [field: SerializeField] public bool ignoreParentGroups { get; set; }
    }

    [DisallowMultipleComponent]
    public sealed class CanvasRenderer : Component
    {
        private Color _color = Color.white;

        public float GetAlpha()
        {
            return _color.a;
        }

        public void SetAlpha(float alpha)
        {
            _color.a = alpha;
        }

        public Color GetColor()
        {
            return _color;
        }

        public void SetColor(Color color)
        {
            _color = color;
        }
    }
}
