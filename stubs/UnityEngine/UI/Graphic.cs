// Stand-in for the game engine's UI package: Graphic and MaskableGraphic, the base of Image, RawImage
// and Text. Plain state (colour, material, alpha fade), nothing is drawn.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate
    {
        Prelayout = 0,
        Layout = 1,
        PostLayout = 2,
        PreRender = 3,
        LatePreRender = 4,
        MaxUpdateValue = 5
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;

        private Coroutine _alphaTween;

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color != value)
                {
                    m_Color = value;
                    SetVerticesDirty();
                }
            }
        }

        public virtual Material material
        {
            get { return m_Material; }
            set { m_Material = value; SetMaterialDirty(); }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform ?? GetComponent<RectTransform>(); }
        }

        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                var result = GetComponent<CanvasRenderer>();
                return result != null ? result : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        public virtual void SetAllDirty()
        {
            SetVerticesDirty();
            SetMaterialDirty();
        }

        /// <summary>Asks for the mesh to be rebuilt; nothing rebuilds or draws one here.</summary>
        public virtual void SetVerticesDirty()
        {
        }

        /// <summary>Asks for the material to be updated; nothing draws here.</summary>
        public virtual void SetMaterialDirty()
        {
        }

        public virtual void SetNativeSize()
        {
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }

        /// <summary>
        /// Fades the CanvasRenderer's alpha (not color) to alpha over duration seconds, as the engine
        /// does; at once when the duration is not positive or the object is inactive.
        /// </summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            if (_alphaTween != null)
            {
                StopCoroutine(_alphaTween);
                _alphaTween = null;
            }
            var renderer = canvasRenderer;
            if (duration <= 0f || !isActiveAndEnabled)
            {
                renderer.SetAlpha(alpha);
                return;
            }
            _alphaTween = StartCoroutine(TweenAlpha(renderer, alpha, duration, ignoreTimeScale));
        }

        private IEnumerator TweenAlpha(CanvasRenderer renderer, float alpha, float duration, bool ignoreTimeScale)
        {
            float start = renderer.GetAlpha();
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                renderer.SetAlpha(Mathf.Lerp(start, alpha, Mathf.Clamp01(elapsed / duration)));
                yield return null;
            }
            renderer.SetAlpha(alpha);
            _alphaTween = null;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
