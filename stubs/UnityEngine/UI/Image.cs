// Stand-in for the game engine's UI package: Image and RawImage, plain state (sprite or texture,
// fill, type); SetNativeSize sizes the rect from the art as the engine does. Nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3
        }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private float m_FillAmount = 1.0f;

        private Sprite m_OverrideSprite;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite != value)
                {
                    m_Sprite = value;
                    SetAllDirty();
                }
            }
        }

        /// <summary>Shown instead of sprite while set; reads back sprite when none is set.</summary>
        public Sprite overrideSprite
        {
            get { return m_OverrideSprite != null ? m_OverrideSprite : sprite; }
            set
            {
                if (m_OverrideSprite != value)
                {
                    m_OverrideSprite = value;
                    SetAllDirty();
                }
            }
        }

        public Type type
        {
            get { return m_Type; }
            set { m_Type = value; SetVerticesDirty(); }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); }
        }

        public override void SetNativeSize()
        {
            var activeSprite = overrideSprite;
            if (activeSprite != null)
            {
                var rt = rectTransform;
                rt.anchorMax = rt.anchorMin;
                // Uses the sprite's pixel size as is; Unity divides it by the image's
                // pixelsPerUnit, which weighs the sprite's pixels per unit against the canvas
                // reference.
                rt.sizeDelta = new Vector2(activeSprite.rect.width, activeSprite.rect.height);
                SetAllDirty();
            }
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get { return m_Texture; }
            set
            {
                if (m_Texture != value)
                {
                    m_Texture = value;
                    SetAllDirty();
                }
            }
        }

        public Rect uvRect
        {
            get { return m_UVRect; }
            set { m_UVRect = value; SetVerticesDirty(); }
        }

        public override void SetNativeSize()
        {
            if (m_Texture != null)
            {
                var rt = rectTransform;
                rt.anchorMax = rt.anchorMin;
                rt.sizeDelta = new Vector2(m_Texture.width * uvRect.width, m_Texture.height * uvRect.height);
                SetAllDirty();
            }
        }
    }
}
