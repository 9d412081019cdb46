/*
 * Extends TextMeshProBinding so that changes to the text fade out and back in on a CanvasGroup. A
 * source can send a FadeTextOptional to choose per value whether to fade. Plain strings always
 * fade while the object is active. When the object is inactive, each value goes straight to the
 * base binding because coroutines can't start there.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using RentaFen;

namespace RentaFen
{
    [RequireComponent(typeof (CanvasGroup))]
    public class TextMeshProFadeBinding : TextMeshProBinding
    {
        /// <summary>
        /// Pairs a text value with a choice to fade, so one bound property can update either with
        /// or without the animation.
        /// </summary>
        public struct FadeTextOptional
        {
            public string NewText { get; private set; }
            public bool FadeText { get; private set; }
            
            public FadeTextOptional(string newText, bool fadeText) : this()
            {
                NewText = newText;
                FadeText = fadeText;
            }
        }
        
        [SerializeField]
        [Tooltip("The time in (s) the animation takes to fadeIn or fadeOut.")]
        private float _fadeAnimationTime = 1.0f;

        private CanvasGroup _textGroup;

        protected void Awake()
        {
            _textGroup = GetComponent <CanvasGroup>();
        }

        protected void OnEnable()
        {
            _textGroup.alpha = 1.0f;
        }

        protected override void ReceiveValue(object val)
        {
            if (!gameObject.activeInHierarchy)
            {
                base.ReceiveValue(val);
            }
            else if (val is FadeTextOptional)
            {
                FadeTextOptional optionalFade = (FadeTextOptional)val;
                // With FadeText false the new text is applied at once, without touching alpha.
                if (optionalFade.FadeText)
                {
                    StartCoroutine(FadeTextSwap(optionalFade.NewText));
                }
                else
                {
                    base.ReceiveValue(optionalFade.NewText);
                }
            }
            else
            {
                // Only strings pass the cast; anything else becomes null, and FadeTextSwap then
                // exits without changing the text.
                StartCoroutine(FadeTextSwap(val as string));
            }
        }

        public void OnDisable()
        {
            // Stopping a fade here can leave alpha partway, which OnEnable resets to 1.
            StopAllCoroutines();
        }

        protected void OnValidate()
        {
            _fadeAnimationTime = Mathf.Max(_fadeAnimationTime, 0.0f);
        }

        private IEnumerator FadeTextSwap(string newText)
        {
            if (newText == null)
            {
                yield break;
            }

            // dt begins at one frame's delta, so the first visible step is already below full
            // alpha. A zero fade time skips both loops entirely.
            for (float dt = Time.deltaTime; dt <= _fadeAnimationTime; dt += Time.deltaTime)
            {
                _textGroup.alpha = Mathf.Lerp(1.0f, 0.0f, dt / _fadeAnimationTime);
                yield return null;
            }

            _textGroup.alpha = 0.0f;
            // The text changes only once the group is fully transparent, so the swap itself isn't
            // visible.
            base.ReceiveValue(newText);

            for (float dt = Time.deltaTime; dt <= _fadeAnimationTime; dt += Time.deltaTime)
            {
                _textGroup.alpha = Mathf.Lerp(0.0f, 1.0f, dt / _fadeAnimationTime);
                yield return null;
            }
            _textGroup.alpha = 1.0f;
        }
    }
}
