/*
 * Shows this view while a service wait is in progress, transitioning in when ServiceWaitEvent
 * reports waiting and the view is inactive, and out when waiting ends and it is active.
 */
using RentaFen;
using TorneVik.Client.Services;
using TorneVik.Common;
using UnityEngine;

namespace Dice.Client
{
  public class WaitingForServiceViewModel : ViewModel
  {
    public WaitingForServiceViewModel()
      : base()
    {
    }

    protected override void Start()
    {
      base.Start();
      DomainEvents.RegisterDomainEventHandler<ServiceWaitEvent>(evt =>
      {
        if (evt.IsWaiting)
        {
          if (!isActiveAndEnabled)
          {
            Transition();
          }
        }
        else
        {

          if (isActiveAndEnabled)
          {
            TransitionOut();
          }
        }
      });
      // Starts inactive, so the first waiting event finds isActiveAndEnabled false and calls
      // Transition.
      gameObject.SetActive(false);
    }

  }
}
