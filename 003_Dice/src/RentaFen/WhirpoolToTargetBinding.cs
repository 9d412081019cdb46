/*
 * When a trigger fires, points the sibling WhirlpoolToTarget at a RectTransform taken from the
 * trigger data, but only if the current screen orientation matches _isLandscape.
 */
using UnityEngine;
using TorneVik.Common;
using Dice.Client;

namespace RentaFen
{
	public class WhirpoolToTargetBinding : TriggerBinding
	{
		[SerializeField]
		bool _isLandscape;

		protected override void OnTriggerRaised(object data)
		{
			//Ensure view model orientation matches running orientation before executing
			ScreenManager screenManager = CommonServiceFactory.GetService<ScreenManager>();
			if (screenManager.IsLandscape == _isLandscape)
			{
				RectTransform target = data as RectTransform;

				// Data may be a RectTransform, any other Component, or a GameObject; the
				// RectTransform is looked up on the last two.
				if(target == null)
				{
					Component view = data as Component;
					if(view != null)
					{
						target = view.GetComponent<RectTransform>();
					}
					else
					{
						GameObject obj = data as GameObject;
						if(obj != null)
						{
							target = obj.GetComponent<RectTransform>();
						}
					}
				}

				// Data that yields no RectTransform leaves the current target unchanged.
				if(target != null)
				{
					WhirlpoolToTarget whirpoolDisplayView = this.GetComponent <WhirlpoolToTarget>();
					whirpoolDisplayView.Target = target;
				}
			}
		}
	}
}
