/*
 * Turns a raised DMSElementTarget into an Animator trigger, but only on the element the target
 * points at. Inside a master cell, both the cell's tier index and its master index must match the
 * target. With no master cell above, a tier view model must match the tier, and the target's
 * master index must be -1. SetTrigger then maps the target's state to one of five serialized
 * trigger names.
 */
using Dice.Client.Modules.UI;
using UnityEngine;

public class DMSElementTargetTriggerAnimatorBinding : RentaFen.TriggerBinding
{
    [SerializeField]
    private string completedTriggerName;

    [SerializeField]
    private string reachedTriggerName;

    [SerializeField]
    private string alreadyCompletedTriggerName;

    [SerializeField]
    private string alreadyReachedTriggerName;

    [SerializeField]
    private string lostTriggerName;

    protected override void OnTriggerRaised(object data)
    {
        DMSElementTarget target = data as DMSElementTarget;

        if (target != null)
        {
            DMSMasterCellViewModel masterCellViewModel = GetComponentInParent<DMSMasterCellViewModel>();
            // A master cell above this object wins. If one exists but doesn't match, the tier
            // check below is skipped entirely rather than tried as a fallback.
            if (masterCellViewModel != null)
            {
                if (masterCellViewModel.MasterTierIndex == target.TargetTierIndex
                    && masterCellViewModel.MasterIndex == target.TargetMasterIndex)
                {
                    SetTrigger(target);
                }
            }
            else
            {
                DMSTierViewModel tierCellViewModel = GetComponentInParent<DMSTierViewModel>();
                if (tierCellViewModel != null
                    && tierCellViewModel.TierIndex == target.TargetTierIndex
                    && target.TargetMasterIndex == -1)
                {
                    SetTrigger(target);
                }
            }
        }
    }

    /// <summary>
    /// NotYetReached has no branch, so a target in that state sets no trigger. The Animator is
    /// looked up among the parents on every call.
    /// </summary>
    private void SetTrigger(DMSElementTarget target)
    {
        if (target.CurrentState == DMSElementTarget.State.AlreadyCompleted)
        {
            GetComponentInParent<Animator>().SetTrigger(alreadyCompletedTriggerName);
        }
        else if (target.CurrentState == DMSElementTarget.State.Completed)
        {
            GetComponentInParent<Animator>().SetTrigger(completedTriggerName);
        }
        else if (target.CurrentState == DMSElementTarget.State.Reached)
        {
            GetComponentInParent<Animator>().SetTrigger(reachedTriggerName);
        }
        else if (target.CurrentState == DMSElementTarget.State.AlreadyReached)
        {
            GetComponentInParent<Animator>().SetTrigger(alreadyReachedTriggerName);
        }
        else if (target.CurrentState == DMSElementTarget.State.Lost)
        {
            GetComponentInParent<Animator>().SetTrigger(lostTriggerName);
        }
    }
}
