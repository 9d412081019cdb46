/*
 * Fires the named trigger on this GameObject's Animator when the bound trigger is raised, and does
 * nothing while the object is inactive in the hierarchy.
 */
using UnityEngine;

namespace RentaFen
{
    /// <summary>A binding that triggers an Animator trigger</summary>
    [RequireComponent(typeof(Animator))]
    public class AnimatorTriggerBinding : TriggerBinding
    {
        /// <summary>
        /// Must match a trigger parameter on the Animator's controller.
        /// </summary>
        public string triggerName;

        protected override void OnTriggerRaised(object data)
        {
            if (gameObject.activeInHierarchy)
            {
                GetComponent<Animator>().SetTrigger(triggerName);
            }
        }
    }
}
