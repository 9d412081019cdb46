/*
 * Extends TextBinding so that while the object is active a new value fades the CanvasGroup out,
 * swaps the text, then fades it back in, each half lasting _fadeAnimationTime. While inactive the
 * text is set at once, because coroutines can't run there.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace RentaFen
{
    [RequireComponent(typeof (CanvasGroup))]
    public class TextFadeBinding : TextBinding
    {
        [SerializeField]
        [Tooltip("The time in (s) the animation takes to fadeIn or fadeOut.")]
        private float _fadeAnimationTime = 1.0f;

        private CanvasGroup _textGroup;

        protected void Awake()
        {
            _textGroup = GetComponent <CanvasGroup>();
        }

        /// <summary>
        /// OnDisable can stop a fade midway, so re-enabling restores full opacity rather than
        /// leaving the group partly transparent.
        /// </summary>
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
            else
            {
                // Only strings get through the cast; FadeTextSwap leaves the text unchanged when
                // it receives null.
                StartCoroutine(FadeTextSwap(val as string));
            }
        }

        public void OnDisable()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// Keeps the inspector value at zero or above.
        /// </summary>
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

            // dt starts one frame in. With a 1 second fade at 0.02 s frames, alpha drops over
            // about 50 frames. With a zero fade time the loop doesn't run, so there is no division
            // by zero.
            for (float dt = Time.deltaTime; dt <= _fadeAnimationTime; dt += Time.deltaTime)
            {
                _textGroup.alpha = Mathf.Lerp(1.0f, 0.0f, dt / _fadeAnimationTime);
                yield return null;
            }

            // The loop stops before dt reaches the full time, so alpha is set exactly to 0 before
            // the swap and to 1 at the end.
            _textGroup.alpha = 0.0f;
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
