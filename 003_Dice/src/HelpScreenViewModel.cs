/*
 * Runs a help popup with horizontally snapping pages. On Start, and on each
 * ScreenLayoutChangedEvent while active, Blink turns the scroll content off for one frame, turns
 * it back on, and on the next frame snaps back to the current page. The layout handler is
 * unregistered in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using Dice.Client;
using RentaFen;
using UnityEngine;
using TorneVik.Client.Services;
using TorneVik.Common;

public class HelpScreenViewModel : ViewModel
{
	[SerializeField]
	protected HorizontalPageSnapScrollRect _scrollRect;
	private IDomainEventHandler<ScreenLayoutChangedEvent> _layoutChangedHandler;

	protected override void Start()
	{
		base.Start();
		MojoApplication.StartApplicationCoroutine(Blink());
		_layoutChangedHandler = DomainEvents.RegisterDomainEventHandler<ScreenLayoutChangedEvent>(delegate
		{
			// Layout changes that arrive while the popup is inactive are ignored.
			if (base.isActiveAndEnabled)
			{
				MojoApplication.StartApplicationCoroutine(Blink());
			}
		});
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		DomainEvents.UnregisterDomainEventHandler(_layoutChangedHandler);
	}

	private IEnumerator Blink()
	{
		_scrollRect.content.gameObject.SetActive(false);
		yield return null;
		_scrollRect.content.gameObject.SetActive(true);
		yield return null;
		// The snap is done a frame after the content is turned back on, with the flag true, to
		// return to the same page.
		_scrollRect.SnapToPage(_scrollRect.CurrentPage, true);
	}

	public void HidePopup()
	{
		// Popping only when this popup is on top means an extra call cannot pop some other view.
		if (CommonServiceFactory.GetService<RootViewStack>().Current == this)
		{
			CommonServiceFactory.GetService<RootViewStack>().Pop();
		}
	}

	public void NextPage()
	{
		_scrollRect.NextPage();
	}

	public void PreviousPage()
	{
		_scrollRect.PreviousPage();
	}
}
