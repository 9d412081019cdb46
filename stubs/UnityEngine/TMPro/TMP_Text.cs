// Stand-in for the engine's text package (TextMesh Pro): TMP_Text and TextMeshProUGUI hold their
// text and sizing settings (nothing is laid out or drawn); the font and sprite assets hold data.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected float m_fontSize = 36;
        [SerializeField] protected float m_fontSizeMin = 18;
        [SerializeField] protected float m_fontSizeMax = 72;
        [SerializeField] protected bool m_enableAutoSizing;

        public virtual string text
        {
            get { return m_text; }
            set
            {
                if (m_text != value)
                {
                    m_text = value;
                    SetVerticesDirty();
                }
            }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; SetVerticesDirty(); }
        }

        public float fontSizeMin
        {
            get { return m_fontSizeMin; }
            set { m_fontSizeMin = value; SetVerticesDirty(); }
        }

        public float fontSizeMax
        {
            get { return m_fontSizeMax; }
            set { m_fontSizeMax = value; SetVerticesDirty(); }
        }

        public bool enableAutoSizing
        {
            get { return m_enableAutoSizing; }
            set { m_enableAutoSizing = value; SetVerticesDirty(); }
        }
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_FontAsset : ScriptableObject
    {
    }

    public class TMP_SpriteAsset : ScriptableObject
    {
        public List<TMP_Sprite> spriteInfoList = new List<TMP_Sprite>();
    }

    /// <summary>One sprite of a sprite asset: its place on the sheet and its metrics.</summary>
    [System.Serializable]
    public class TMP_Sprite
    {
        public string name;
        public float x;
        public float y;
        public float width;
        public float height;
        public float yOffset;
        public float xAdvance;
    }
}
