/*
 * Shows or hides its own GameObject from a bound value. ReceiveValue turns the value into a bool
 * with ConvertValue, DoActiveUpdate drops repeats and picks an immediate or delayed change, and
 * ChangeActivation applies it with SetActive or through the ViewModel's transitions. Delayed
 * changes run as coroutines on MojoApplication.Instance, so the wait keeps going while this
 * GameObject is inactive. _previousValue and _pendingChange carry state from one value to the
 * next. The ViewModel is looked up in Start, so segues only take effect if _useSegues was on when
 * Start ran.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RentaFen
{
    /// <summary>A binding that activates and deactivates its target GameObject</summary>
    public class ActiveBinding : PropertyBinding
    {
        // Exposed to the editor

        [Tooltip("Should the boolean value of the bound property be reversed, such that false means active and true means inactive?")]
        [SerializeField]
        protected bool _inverse;

		/// <summary>
		/// Used only when the new state is true and this is above zero; the wait uses
		/// WaitForSeconds, so it runs on scaled time.
		/// </summary>
		[Tooltip("When the binding activates the object, should a delay occur before the object becomes active?")]
		[SerializeField]
		float _activateDelaySeconds;

        [SerializeField, Tooltip("When the binding deactivates the object, should a delay occur before the object becomes inactive?")]
        float _deactivateDelaySeconds;
        
        /// <summary>
        /// Read in Start to fetch the ViewModel, and again on every change in ChangeActivation.
        /// </summary>
        [Tooltip("If the target is a ViewModel with a segue, should that we use that to smoothly transition in and out? If left off, then the target GameObject will simply be activated/deactivated immediately when the bound value changes.")]
        [SerializeField]
        protected bool _useSegues;

        /// <summary>
        /// Only affects the segue path: activation becomes a plain SetActive(true), while
        /// deactivation still calls TransitionOut.
        /// </summary>
        [Tooltip("If using segues, should activation be instant, while only deactivation segues out?")]
        [SerializeField]
        protected bool _onlySegueOut;

        // Accessors

        public bool UseSegues { get { return _useSegues; } }
        
        // Internal state

        protected ViewModel _targetViewModel;

        // A tri-state that is only ever false or true, not null, once it's been initially set
        protected bool? _previousValue;

        // The deferred activation change still waiting on its delay, if any
        Coroutine _pendingChange;

        // Methods

        protected override void Start()
        {
            base.Start();

            if (_useSegues)
            {
                // If _useSegues is off here, _targetViewModel stays null, and ChangeActivation
                // falls back to SetActive even after EnableSegues.
                _targetViewModel = GetComponent<ViewModel>();
            }
        }

        public void DisableSegues()
        {
            _useSegues = false;
        }

        /// <summary>
        /// Does not look up the ViewModel, so it only restores segues when one was found in Start.
        /// </summary>
        public void EnableSegues()
        {
            _useSegues = true;
        }

        /// <summary>Converts the bound value to a boolean</summary>
        protected virtual bool ConvertValue(object val)
        {
            bool newActiveState = false;
            if (val != null)
            {
                // A boxed bool? that has a value arrives as a plain bool. A null one arrives as
                // null and takes the outer else branch.
                if (val is bool || val is bool?)
                {
                    newActiveState = (bool)val;
                }
                else if (val is string)
                {
                    // An empty string gives false and any other string gives true; for example,
                    // "0" gives true.
                    newActiveState = !string.IsNullOrEmpty((string)val);
                }
                else if (val is IEnumerable)
                {
                    // Pulls only the first element. An empty list gives false, and a list holding
                    // one null element gives true.
                    foreach (var item in (IEnumerable)val)
                    {
                        newActiveState = true;
                        break;
                    }
                }
                else
                {
                    // Any other non-null object counts as true, including the integer 0.
                    newActiveState = true;
                }
            }
            else
            {
                newActiveState = false;
            }

            // Applied after every case, so with _inverse set a null value activates the object.
            if (_inverse)
            {
                newActiveState = !newActiveState;
            }

            return newActiveState;
        }

        protected override void ReceiveValue(object val)
        {
            DoActiveUpdate(ConvertValue(val));
        }

        private void DoActiveUpdate(bool newActiveState)
        {
            // The first value always counts as a change. After that, true followed by true does
            // nothing the second time.
            var changed = !_previousValue.HasValue || (_previousValue.HasValue && _previousValue.Value != newActiveState);
            // This is stored before the delay runs, so a value that flips back during the delay is
            // not compared against the pending change. Any pending change is stopped, so only the latest one applies.
            _previousValue = newActiveState;
            if (changed)
            {
                // Stops the older deferred change so it can't land after this newer value.
                if (_pendingChange != null)
                {
                    // After the application is destroyed, Instance is a stub that runs no coroutines.
                    var application = MojoApplication.Instance as MonoBehaviour;
                    if (application != null)
                    {
                        application.StopCoroutine(_pendingChange);
                    }
                    _pendingChange = null;
                }
                // Handle delays in either transition direction
                if (_activateDelaySeconds > 0.0f && newActiveState != false)
                {
                    // Example: activate delay 0.5 and deactivate delay 0. True waits half a
                    // second; a false arriving during that wait cancels it and applies at once.
                    _pendingChange = MojoApplication.Instance.StartCoroutine(ChangeActivationDeferred(newActiveState, _activateDelaySeconds));
                }
                else if (_deactivateDelaySeconds > 0.0f && newActiveState == false)
                {
                    _pendingChange = MojoApplication.Instance.StartCoroutine(ChangeActivationDeferred(newActiveState, _deactivateDelaySeconds));
                }
                else
                {
                    // No delay applies in this direction, so the change happens now.
                    ChangeActivation(newActiveState);
                }
            }
        }

        IEnumerator ChangeActivationDeferred(bool newState, float seconds)
        {
            yield return new WaitForSeconds(seconds);

            ChangeActivation(newState);
        }

        void ChangeActivation(bool newActiveState)
        {
            // The segue path runs only when a ViewModel was found in Start.
            if (_useSegues && _targetViewModel != null)
            {
                if (newActiveState) // Transitioning in
                {
                    if (_onlySegueOut)
                    {
                        gameObject.SetActive(true);
                    }
                    else
                    {
                        // Asks the ViewModel to transition in, passing null.
                        _targetViewModel.Transition(null);
                    }
                }
                else // Transitioning out
                {
                    // Deactivation always segues out in this mode, whatever _onlySegueOut is set
                    // to.
                    _targetViewModel.TransitionOut();
                }
            }
            else if (gameObject.activeSelf != newActiveState)
            {
                // Skips SetActive when the object is already in the requested state.
                gameObject.SetActive(newActiveState);
            }
        }
    }
}
