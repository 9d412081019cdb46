using UnityEngine;
using RentaFen;

namespace RentaFen
{
	/// <summary>
	/// Default representation of pointer with support for mouse and touch input.
	/// </summary>
	public class MojoInput : MonoBehaviour, IMojoInput
	{

		public bool IsPointerDown
		{
			get
			{
				// With a mouse present, touch is ignored entirely.
				if (Input.mousePresent)
				{
					return Input.GetMouseButton(0);
				}
				else
				{
					// Only a single touch counts as a pointer; multi-touch reads as not pressed.
					return Input.touchCount == 1;
				}
			}
		}

		public Vector2 PointerPos 
		{
			get 
			{
				if (Input.mousePresent)
				{
					Vector3 pos = Input.mousePosition;
					return new Vector2(pos.x, pos.y);
				}
				else
				{
					if (Input.touchCount==1)
					{
						// Remembers the last single-touch position so the pointer keeps a position
						// after the finger lifts or a second touch starts.
						previousSingleTouchPos = Input.touches[0].position;
					}
					
					return previousSingleTouchPos;
				}
			}
		}

		Vector2 previousSingleTouchPos;

		void Update()
		{
			// Updates the cached position every frame even when PointerPos is not read.
			if (Input.touchCount==1)
			{
				previousSingleTouchPos = Input.touches[0].position;
			}
		}

	}

	/// <summary>
	/// Stub version of IMojoInput, useful for testing.
	/// </summary>
	public class StubMojoInput : IMojoInput
	{
		public bool IsPointerDown { get { return false; } }

		public Vector2 PointerPos { get { return Vector2.zero; } }
	}
}
