/*
 * Focuses the sibling InputField each time this component is enabled, waiting one frame and then
 * until any parent ViewModel stops transitioning.
 */
using System.Collections;
using RentaFen;
using UnityEngine;
using UnityEngine.UI;

namespace Dice.Client
{
    [RequireComponent(typeof(InputField))]
    public class ImmediateInputFocus : MonoBehaviour
    {
        private IEnumerator Focus()
        {
            yield return null;

            var vm = this.GetComponentInParent<ViewModel>();
            if (vm != null)
            {
                // Without a parent ViewModel, the field is focused right after the skipped frame.
                yield return new WaitWhile(() => vm.IsTransitioning);
            }

            this.GetComponent<InputField>().ActivateInputField();
        }

        void OnEnable()
        {
            if (this.isActiveAndEnabled)
            {
                this.StartCoroutine(this.Focus());
            }
        }
    }
}
