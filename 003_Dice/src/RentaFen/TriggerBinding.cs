/*
 * Base for components that react to a tagged trigger. Fire runs OnTriggerRaised either at once or
 * after delaySeconds, passing along an optional data object.
 */
using System.Collections;
using UnityEngine;

namespace RentaFen
{
    public abstract class TriggerBinding : MonoBehaviour
    {
        public string bindingTag;
        public float delaySeconds;

        internal void Fire(object data=null)
        {
            // Coroutines can't start on an inactive object, so an inactive one fires immediately
            // and ignores the delay.
            if (delaySeconds > 0.0f && this.gameObject.activeInHierarchy)
            {
                StartCoroutine(FireDelayed(data));
            }
            else
            {
                OnTriggerRaised(data);
            }
        }

        IEnumerator FireDelayed(object data)
        {
            // WaitForSeconds uses scaled time, so a timeScale of 0 holds the trigger back.
            yield return new WaitForSeconds(delaySeconds);
            OnTriggerRaised(data);
        }

        protected abstract void OnTriggerRaised(object data);
    }
}
