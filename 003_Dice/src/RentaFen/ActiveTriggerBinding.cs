/*
 * Keeps its GameObject hidden and shows it whenever the bound trigger fires, either with SetActive
 * or with a ViewModel transition. When _deactivateAfterSeconds is positive, each enable starts a
 * timer that hides it again, by TransitionOut or SetActive(false). The ViewModel is looked up in
 * Start and looked up again on a trigger if it is still missing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RentaFen
{
    /// <summary>A trigger binding that activates its target GameObject on receiving the trigger</summary>
    public class ActiveTriggerBinding : TriggerBinding
    {
        [SerializeField, Tooltip("If the target is a ViewModel with a segue, should that we use that to smoothly transition in and out? If left off, then the target GameObject will simply be activated immediately when the bound trigger is raised.")]
        bool _useSegues;

        /// <summary>
        /// Zero or less turns off the automatic hide.
        /// </summary>
        [SerializeField]
        float _deactivateAfterSeconds;

        ViewModel _targetViewModel;

        void Start()
        {
            if (_useSegues)
            {
                _targetViewModel = GetComponent<ViewModel>();
                if (_targetViewModel == null)
                {
                    Debug.LogWarning("ActiveTriggerBinding found no ViewModel to transition but useSegues is true", this);
                }
            }

            // Hides the object at start. This also stops a DeactivateLater coroutine that an
            // earlier OnEnable may have begun, because deactivating stops a GameObject's
            // coroutines.
            gameObject.SetActive(false);
        }

        void OnEnable()
        {
            if (_deactivateAfterSeconds > 0)
            {
                // Every enable starts a fresh timer. The previous timer ended when the object was
                // deactivated, so timers don't pile up.
                StartCoroutine(DeactivateLater());
            }
        }

        IEnumerator DeactivateLater()
        {
            yield return new WaitForSeconds(_deactivateAfterSeconds);

            if (_useSegues && _targetViewModel != null)
            {
                _targetViewModel.TransitionOut();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        public bool UseSegues { get { return _useSegues; } }

        protected override void OnTriggerRaised(object data)
        {
            if (_useSegues)
            {
                // Covers a trigger that arrives before Start, or after Start found no ViewModel.
                if (_targetViewModel == null)
                {
                    _targetViewModel = GetComponent<ViewModel>();
                    if (_targetViewModel == null)
                    {
                        Debug.LogWarning("ActiveTriggerBinding found no ViewModel to transition", this);
                    }
                }
                if (_targetViewModel != null)
                {
                    _targetViewModel.Transition(null);
                }
                else
                {
                    // With segues on but no ViewModel, the object is simply activated.
                    gameObject.SetActive(true);
                }
            }
            else
            {
                gameObject.SetActive(true);
            }
        }
    }
}
