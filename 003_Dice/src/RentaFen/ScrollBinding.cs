/*
 * Turns scrolling on the sibling ScrollRect on or off from how truthy a bound value is. Start
 * records which axes were scrollable, and ConvertValue turns the value into a bool. DoActiveUpdate
 * then applies that bool to the recorded axes, and only when the state changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RentaFen
{
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollBinding : PropertyBinding
    {
        [SerializeField]
        [Tooltip("Should the boolean value of the bound property be reversed, such that false means active and true means inactive?")]
        protected bool _inverse = false;
        protected ViewModel _targetViewModel = null;
        /// <summary>
        /// Stays null until the first value arrives, so the first value is always applied.
        /// </summary>
        protected bool? _previousValue = null;
        protected ScrollRect _targetScrollRect = null;

        private bool initialHorizontal = false;
        private bool initialVertical = false;

        protected override void Start()
        {
            this._targetScrollRect = GetComponent<ScrollRect>();
            if(this._targetScrollRect != null)
            {
                this.initialHorizontal = this._targetScrollRect.horizontal;
                this.initialVertical = this._targetScrollRect.vertical;
            }
            base.Start();
        }
    
        protected virtual bool ConvertValue(object val)
        {
            bool setActive = false;
            if(val != null)
            {
                // Strings are tested before IEnumerable because strings are enumerable too; here
                // an empty string counts as false.
                if(val is bool || val is System.Boolean)
                {
                    setActive = (bool)val;
                }
                else if(val is string)
                {
                    setActive = !string.IsNullOrEmpty((string)val);
                }
                else if(val is System.Collections.IEnumerable)
                {
                    // Only the first element is read, so an empty list gives false and a one-item
                    // list gives true. A lazy sequence runs only up to its first element.
                    foreach(var item in (System.Collections.IEnumerable)(val))
                    {
                        // Just need at least one item in the enumerable, we're not counting how many
                        setActive = true;
                        break;
                    }
                }
                else
                {
                    // Anything else that's non-null is truthy by default
                    setActive = true;
                }
            }
            else
            {
                setActive = false;
            }
            
            if(this._inverse)
            {
                setActive = !setActive;   
            }
           
            return setActive;
        }

        protected override void ReceiveValue(object val)
        {
            this.DoActiveUpdate(ConvertValue(val));
        }

        private void DoActiveUpdate(bool newActiveState)
        {
            // For the inputs true, true, false, only the first and third values are applied.
            // StopMovement halts any scrolling inertia before the axes change.
            bool shouldUpdate = (!this._previousValue.HasValue) || (this._previousValue.HasValue && this._previousValue.Value != newActiveState);
            this._previousValue = newActiveState;
            if(shouldUpdate)
            {
                this._targetScrollRect.StopMovement();
                // An axis that was not scrollable at Start is never turned on by this binding.
                if(this.initialHorizontal)
                {
                    this._targetScrollRect.horizontal = newActiveState;
                }
                if(this.initialVertical)
                {
                    this._targetScrollRect.vertical = newActiveState;
                }
            }
        }
    }
}
