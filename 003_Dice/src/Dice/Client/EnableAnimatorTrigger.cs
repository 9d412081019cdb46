/*
 * Fires the Animator trigger named "OnEnable" each time this component is enabled.
 */
namespace Dice.Client
{
    using UnityEngine;

    [RequireComponent(typeof(Animator))]
    public class EnableAnimatorTrigger : MonoBehaviour
    {
        void OnEnable()
        {
            GetComponent<Animator>().SetTrigger("OnEnable");
        }
    }
}
