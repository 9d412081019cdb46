/*
 * Displays a bound integer in the TextMeshPro text, counting smoothly from the previous value to
 * the new one over _tickSeconds. Each new value goes through StartOrRestartCoroutine with
 * _tickingRoutine passed by ref. A value that arrives while the object is inactive is kept in
 * _pendingValue and animated from OnEnable, because Unity cannot start a coroutine on an inactive
 * object.
 */
using RentaFen;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dice.Client
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TextCounterBinding : PropertyBinding
    {
        [SerializeField] string _format;
        [SerializeField]
        [Tooltip("The total time in seconds that it will take for the value to tick from old to new when it changes")]
        float _tickSeconds = 1f;
        [SerializeField]
        [Tooltip("Should the value always tick from 0 whenever it changes? If not, it will tick from its previous value.")]
        bool _countFromZero;

        /// <summary>
        /// Start point of the next count; it is updated only when a tick completes, so an
        /// interrupted tick restarts from the value before it, not from the number on screen.
        /// </summary>
        int _previousValue;

        TextMeshProUGUI _text;
        Coroutine _tickingRoutine;
        int? _pendingValue;

        protected override void Start()
        {
            _text = GetComponent<TextMeshProUGUI>();

            base.Start();
        }

        protected override void ReceiveValue(object val)
        {
            if (gameObject.activeInHierarchy)
            {
                MonoBehaviourExtensions.StartOrRestartCoroutine(this, ref _tickingRoutine, Tick(_previousValue, Convert.ToInt32(val)));
            }
            else
            {
                // Wait until we're reenabled to play this animation
                _pendingValue = Convert.ToInt32(val);
            }
        }

        void OnEnable()
        {
            if (_pendingValue != null)
            {
                int val = (int)_pendingValue;
                _pendingValue = null;
                // The pending value is cleared before starting, so a second enable does not replay
                // it.
                MonoBehaviourExtensions.StartOrRestartCoroutine(this, ref _tickingRoutine, Tick(_previousValue, val));
            }
        }

        IEnumerator Tick(int fromVal, int toVal)
        {
            var currentVal = (float)fromVal;
            var speed = 0f;
            var timeRemaining = _tickSeconds;

            while (timeRemaining > 0f)
            {
                // The float is cast with (int), which truncates toward zero, so the displayed
                // number only reaches toVal at the final Refresh.
                Refresh((int)currentVal);

                // smoothTime is the time remaining, so the damping tightens as the deadline nears;
                // SmoothDamp may still stop short, which is why toVal is written again after the
                // loop.
                currentVal = Mathf.SmoothDamp(currentVal, toVal, ref speed, timeRemaining);
                timeRemaining -= Time.deltaTime;
                yield return null;
            }

            Refresh(toVal);

            _previousValue = _countFromZero ? 0 : toVal;
        }

        void Refresh(object val)
        {
            string outputStr = string.Empty;

            if (val != null)
            {
                if (!string.IsNullOrEmpty(_format))
                {
                    // A format containing '{', '}' and '0', such as "{0} pts", is used as a whole
                    // composite string; otherwise it is taken as a specifier, so "N0" becomes
                    // "{0:N0}" and 1234 shows as "1,234" under en-US.
                    if (_format.Contains("{") && _format.Contains("}") && _format.Contains("0"))
                    {
                        outputStr = string.Format(_format, val);
                    }
                    else
                    {
                        outputStr = string.Format("{0:" + _format + "}", val);
                    }
                }
                else
                {
                    outputStr = val.ToString();
                }
            }

            // A null value clears the text.
            _text.text = outputStr;
        }
    }
}
