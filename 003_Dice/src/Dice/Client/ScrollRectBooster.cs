/*
 * Doubles the scroll rect's velocity when a single-touch fling ends fast enough.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dice.Client
{
	[RequireComponent(typeof(ScrollRect))]
	public class ScrollRectBooster : MonoBehaviour 
	{	
		private bool _wasTouchDown = false;
		private ScrollRect _scrollRect;
		
		[SerializeField]
		private float _minSpeedForBoost = 1000f;
		
		private void Awake()
		{
			_scrollRect = GetComponent<ScrollRect>();
		}
		
		private void LateUpdate()
		{
			if (Input.touchCount == 1)
			{
				_wasTouchDown = true;
			}
			else if(Input.touchCount == 0)
			{
				// A touch count going from 1 to 0 marks a release; at 2 or more touches the flag
				// is left as is.
				if (_wasTouchDown)
				{
					Boost();
				}
				
				_wasTouchDown = false;
			}
		}
		
		private void Boost()
		{
			if (_scrollRect.velocity.magnitude >= _minSpeedForBoost)
			{
				_scrollRect.velocity *= 2f;
			}
		}
	}
}
