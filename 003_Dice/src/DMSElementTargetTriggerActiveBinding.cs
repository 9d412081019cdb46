/// <summary>
/// Responds to DMSElementTarget triggers, assoc. viewmodels - DMSTierViewModel and DMSMasterCellViewModel
/// </summary>
public class DMSElementTargetTriggerActiveBinding : RentaFen.ActiveTriggerBinding
{
    protected override void OnTriggerRaised(object data)
    {
        DMSElementTarget target = data as DMSElementTarget;

        if (target != null)
        {
            DMSMasterCellViewModel masterCellViewModel = GetComponentInParent<DMSMasterCellViewModel>();
            if (masterCellViewModel != null
                && masterCellViewModel.MasterTierIndex == target.TargetTierIndex
                && masterCellViewModel.MasterIndex == target.TargetMasterIndex)
            {
                base.OnTriggerRaised(data);
            }
            else if (masterCellViewModel == null)
            {
                // This is only tried when no master cell exists, like the
                // animator binding.
                DMSTierViewModel tierCellViewModel = GetComponentInParent<DMSTierViewModel>();
                if (tierCellViewModel != null
                    && tierCellViewModel.TierIndex == target.TargetTierIndex
                    && target.TargetMasterIndex == -1)
                {
                    base.OnTriggerRaised(data);
                }
            }
        }
    }
}
