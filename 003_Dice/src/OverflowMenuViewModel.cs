/*
 * Closes the header's overflow menu when a touch begins outside both the menu and its toggle
 * button. Touches are ignored during a segue by switching the CanvasGroup's interactable flag off.
 */
using UnityEngine;
using RentaFen;
using TorneVik.Common;
using Dice.Client.Modules.UI;
using TorneVik.Client.Services;
using Dice.Client;

public class OverflowMenuViewModel : ViewModel
{
	private CanvasGroup _canvasGroup;
	private HeaderViewModel _headerView;

    public GameObject _overflowMenuButton = null;
	
	public OverflowMenuViewModel()
	{
	}
	
	protected override void Start()
	{
		base.Start();
		
		_canvasGroup = GetComponent<CanvasGroup>();

		// The header is looked up once; if it is null, outside touches do nothing.
		_headerView = CommonServiceFactory.GetService<HeaderViewModel>();
	}

    public override void HandleSegueBegin()
    {
        base.HandleSegueBegin();

        if (_canvasGroup != null)
        {
            _canvasGroup.interactable = false;
        }
    }

    public override void HandleSegueComplete()
    {
        base.HandleSegueComplete();

        if (_canvasGroup != null)
        {
            _canvasGroup.interactable = true;
        }
    }

	protected override void LateUpdate()
	{
		// Only the first touch is checked, and only in its Began phase, so a drag that starts
		// inside and moves out does not close the menu.
		if(_canvasGroup.interactable && Input.touchCount > 0)
		{
			Touch t = Input.GetTouch(0);

			if(t.phase == TouchPhase.Began)
			{
				CheckTouch(Input.GetTouch(0).position);
			}
		}

		base.LateUpdate();
	}

	private void CheckTouch(Vector3 pos)
	{
        if (!RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), pos, Camera.main)
            && !RectTransformUtility.RectangleContainsScreenPoint(_overflowMenuButton.GetComponent<RectTransform>(), pos, Camera.main))
		{
            if (_headerView != null && _headerView.IsOverflowMenuVisible)
            {
                _headerView.IsOverflowMenuVisible = false;
            }
		}
	}
}
