/*
 * Lets a UI element be dragged over _dragContainer and puts it back at its starting anchored
 * position when the drag ends. The first OnDrag call of a drag records the start state. After
 * that, the element either follows the pointer or, in swipe mode, moves only horizontally and
 * tilts according to its distance from the container. Raycast blocking is off during the drag, so
 * pointer raycasts reach the objects beneath; OnEndDrag or ForceEndDrag turns it back on.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace RentaFen
{
	[RequireComponent(typeof (CanvasGroup))]
	public class Drag : MonoBehaviour, IDragHandler, IEndDragHandler
	{
		/// <summary>
		/// Divides the horizontal distance from the container into tilt degrees: 120 units off
		/// centre gives 2 degrees.
		/// </summary>
		private const float SwipeCurveReductionDegree = 60f;

		public bool IsDragging
		{
			get { return _isDragging; }
		}

		public RectTransform DragContainer
		{
			get { return _dragContainer; }
			set { _dragContainer = value; }
		}

		[SerializeField]
		private RectTransform _dragContainer;

		[SerializeField]
		private bool _fixedYPosition = false;

		[SerializeField]
		private bool _rotationWhenSwiping = false;

		private RectTransform _rectXform;

		private bool _isDragging = false;

		private Vector2 _beginDragPos;
		private Vector2 _startingDragPoint;
		private Vector3 _startingRectPosition;

		// Use this for initialization
		void Start()
		{
			_rectXform = GetComponent<RectTransform>();
		}

		/// <summary>
		/// Clears the drag state and raycast blocking only. Position and rotation are left where
		/// the drag put them.
		/// </summary>
		public void ForceEndDrag()
		{
			_isDragging = false;
			GetComponent<CanvasGroup>().blocksRaycasts = true;
		}

		#region IDragHandler implementation

		public void OnDrag(PointerEventData eventData)
		{
			if (!_isDragging)
			{
				// In swipe mode the flag stays false until the pointer maps into the container, so
				// the start point and the flag are set together below.
				if (!_rotationWhenSwiping)
				{
					_isDragging = true;
				}
				GetComponent<CanvasGroup>().blocksRaycasts = false;
				_beginDragPos = _rectXform.anchoredPosition;
				_startingRectPosition = _rectXform.position;
			}

			Vector3 pointerPosition;
			if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_dragContainer, eventData.position, eventData.pressEventCamera, out pointerPosition))
			{
				if (!_isDragging && _rotationWhenSwiping)
				{
					_startingDragPoint = pointerPosition;
					_isDragging = true;
				}

				if (_fixedYPosition)
				{
					pointerPosition.y = _rectXform.position.y;
				}

				if (_rotationWhenSwiping)
				{
					float rotationDegrees = (_dragContainer.position.x - _rectXform.position.x) / SwipeCurveReductionDegree;
					// The sign picks the tilt axis. An element left of the container's x tilts
					// about back; one to the right tilts about forward.
					_rectXform.rotation = Quaternion.AngleAxis(Math.Abs(rotationDegrees), (rotationDegrees > 0f) ? Vector3.back : Vector3.forward);
					// Follows the pointer's travel since the drag began: start x 100, pointer
					// moving from 300 to 250 gives x 50. Y and z are kept.
					_rectXform.position = new Vector3(_startingRectPosition.x - (_startingDragPoint.x - pointerPosition.x), _rectXform.position.y, _rectXform.position.z);
				}
				else
				{
					_rectXform.position = pointerPosition;
				}
			}
		}
		#endregion

		#region IEndDragHandler implementation
		public void OnEndDrag(PointerEventData eventData)
		{
			if (_isDragging)
			{
				if (_rotationWhenSwiping)
				{
					_rectXform.rotation = Quaternion.identity;
				}

				// Switch back on after dragging ends
				GetComponent<CanvasGroup>().blocksRaycasts = true;
				_isDragging = false;

				// pull this back, we don't want to dismiss this thing yet!
				_rectXform.anchoredPosition = _beginDragPos;
			}
		}
		#endregion
	}
}
