/*
 * Moves the sibling ScrollRect back to its top or its bottom, as the top field chooses, whenever a
 * stats header scroll change or a stats menu opened event is raised.
 */
using UnityEngine;
using UnityEngine.UI;
using TorneVik.Client.Services;
using TorneVik.Common;

[RequireComponent(typeof(ScrollRect))]
public class StatsResetScrollHandler : MonoBehaviour
{
	private ScrollRect _scrollRect;
	[Tooltip("If true, reset the scroll to the top. \nFalse to reset the scroll to the bottom.")]
	public bool top = true;

	private void Start()
	{
		_scrollRect = GetComponent<ScrollRect>();

		DomainEvents.RegisterDomainEventHandler<StatsHeaderScrollChangeEvent>(ResetScroll);
		DomainEvents.RegisterDomainEventHandler<StatsMenuOpenedEvent>(ResetScroll);
	}

	private void ResetScroll(IDomainEvent iEvent)
	{
		// Normalized position 1 is the top and 0 is the bottom.
		_scrollRect.verticalNormalizedPosition = top ? 1 : 0;
	}
}
