/*
 * When its trigger is raised, calls BeginScroll on the sibling ScrollToMeOnCall and passes it the
 * serialized _scrollToTop flag.
 */
using UnityEngine;

[RequireComponent(typeof(RentaFen.ScrollToMeOnCall))]
public class ScrollTriggerBinding : RentaFen.TriggerBinding
{
    [SerializeField]
    private bool _scrollToTop = false;

    #region implemented abstract members of PropertyBinding

    protected override void OnTriggerRaised(object data)
    {
        RentaFen.ScrollToMeOnCall scrollToMeOnCall = GetComponent<RentaFen.ScrollToMeOnCall>(); 

        if(scrollToMeOnCall != null)
        {
            scrollToMeOnCall.BeginScroll(_scrollToTop);
        }
    }

    #endregion
}
