/*
 * Scrolls the ScrollRect to the top once per new tower. NewTowerSetEvent arms a flag, and the next
 * TowerViewReadyEvent applies the scroll and clears the flag, so later ready events leave the
 * position alone.
 */
using UnityEngine;
using UnityEngine.UI;
using TorneVik.Client.Services;

[RequireComponent(typeof(ScrollRect))]
public class DmsTowerScrollHandler : MonoBehaviour
{
    bool _applyScrollWhenReady;

    void Awake()
    {
        // Starts armed so the first ready view also scrolls.
        _applyScrollWhenReady = true;
        DomainEvents.RegisterDomainEventHandler<DMSTowerViewModel.NewTowerSetEvent>((evt) =>
        {
            _applyScrollWhenReady = true;
        });
        DomainEvents.RegisterDomainEventHandler<DMSTowerViewModel.TowerViewReadyEvent>((evt) =>
        {
            if (_applyScrollWhenReady)
            {
                // A vertical normalized position of 1 is the top of the ScrollRect.
                GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
                _applyScrollWhenReady = false;
            }
        });
    }
}
