// Stand-in for the game engine's UI package: ScrollRect. Real scrolling arithmetic on the content's
// anchoredPosition (drag, scroll wheel, inertia, clamping, normalized positions, onValueChanged from
// LateUpdate as in the engine); elastic overshoot returns at once instead of springing back.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
    {
        public enum MovementType
        {
            Unrestricted,
            Elastic,
            Clamped
        }

        [System.Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        [SerializeField] private float m_ScrollSensitivity = 1.0f;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 m_PointerStartLocalCursor = Vector2.zero;
        private Vector2 m_ContentStartPosition = Vector2.zero;
        private Vector2 m_Velocity;
        private bool m_Dragging;
        private Vector2 m_PrevPosition = Vector2.zero;

        // Bounds of the view and of the content in the view's local space.
        private Vector2 m_ViewMin, m_ViewMax, m_ContentMin, m_ContentMax;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        protected RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { UpdateBounds(); return NormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { UpdateBounds(); return NormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        private static float Axis(Vector2 v, int axis)
        {
            return axis == 0 ? v.x : v.y;
        }

        private static Vector2 WithAxis(Vector2 v, int axis, float value)
        {
            if (axis == 0) v.x = value; else v.y = value;
            return v;
        }

        private float NormalizedPosition(int axis)
        {
            float contentSize = Axis(m_ContentMax - m_ContentMin, axis);
            float viewSize = Axis(m_ViewMax - m_ViewMin, axis);
            if (contentSize <= viewSize || Mathf.Approximately(contentSize, viewSize))
            {
                return Axis(m_ViewMin, axis) > Axis(m_ContentMin, axis) ? 1 : 0;
            }
            return (Axis(m_ViewMin, axis) - Axis(m_ContentMin, axis)) / (contentSize - viewSize);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null)
            {
                return;
            }
            UpdateBounds();
            float hiddenLength = Axis(m_ContentMax - m_ContentMin, axis) - Axis(m_ViewMax - m_ViewMin, axis);
            float contentBoundsMinPosition = Axis(m_ViewMin, axis) - value * hiddenLength;
            Vector2 anchoredPosition = m_Content.anchoredPosition;
            float newAnchoredPosition = Axis(anchoredPosition, axis) + contentBoundsMinPosition - Axis(m_ContentMin, axis);
            if (Mathf.Abs(Axis(anchoredPosition, axis) - newAnchoredPosition) > 0.01f)
            {
                m_Content.anchoredPosition = WithAxis(anchoredPosition, axis, newAnchoredPosition);
                m_Velocity = WithAxis(m_Velocity, axis, 0f);
                UpdateBounds();
            }
        }

        /// <summary>
        /// Content smaller than the view counts as view-sized, placed by the content's pivot, as in
        /// the engine.
        /// </summary>
        protected void UpdateBounds()
        {
            var view = viewRect;
            var viewBounds = view.rect;
            m_ViewMin = viewBounds.min;
            m_ViewMax = viewBounds.max;
            if (m_Content == null)
            {
                m_ContentMin = m_ViewMin;
                m_ContentMax = m_ViewMax;
                return;
            }
            var contentRect = m_Content.rect;
            Vector3 a = view.InverseTransformPoint(m_Content.TransformPoint(new Vector3(contentRect.xMin, contentRect.yMin, 0f)));
            Vector3 b = view.InverseTransformPoint(m_Content.TransformPoint(new Vector3(contentRect.xMax, contentRect.yMax, 0f)));
            m_ContentMin = new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y));
            m_ContentMax = new Vector2(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y));
            for (int axis = 0; axis < 2; axis++)
            {
                float excess = Axis(m_ViewMax - m_ViewMin, axis) - Axis(m_ContentMax - m_ContentMin, axis);
                if (excess > 0)
                {
                    float shift = excess * (Axis(m_Content.pivot, axis) - 0.5f);
                    float center = (Axis(m_ContentMin, axis) + Axis(m_ContentMax, axis)) * 0.5f - shift;
                    float half = Axis(m_ViewMax - m_ViewMin, axis) * 0.5f;
                    m_ContentMin = WithAxis(m_ContentMin, axis, center - half);
                    m_ContentMax = WithAxis(m_ContentMax, axis, center + half);
                }
            }
        }

        /// <summary>How far the content, moved by delta, must move back to stay inside the view.</summary>
        private Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted)
            {
                return offset;
            }
            Vector2 min = m_ContentMin + delta;
            Vector2 max = m_ContentMax + delta;
            if (m_Horizontal)
            {
                if (min.x > m_ViewMin.x)
                    offset.x = m_ViewMin.x - min.x;
                else if (max.x < m_ViewMax.x)
                    offset.x = m_ViewMax.x - max.x;
            }
            if (m_Vertical)
            {
                if (max.y < m_ViewMax.y)
                    offset.y = m_ViewMax.y - max.y;
                else if (min.y > m_ViewMin.y)
                    offset.y = m_ViewMin.y - min.y;
            }
            return offset;
        }

        private static float RubberDelta(float overStretching, float viewSize)
        {
            return (1 - (1 / ((Mathf.Abs(overStretching) * 0.55f / viewSize) + 1))) * viewSize * Mathf.Sign(overStretching);
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (!m_Horizontal)
                position.x = m_Content.anchoredPosition.x;
            if (!m_Vertical)
                position.y = m_Content.anchoredPosition.y;
            if (position != m_Content.anchoredPosition)
            {
                m_Content.anchoredPosition = position;
                UpdateBounds();
            }
        }

        public virtual void StopMovement()
        {
            m_Velocity = Vector2.zero;
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                m_Velocity = Vector2.zero;
            }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null)
            {
                return;
            }
            UpdateBounds();
            m_PointerStartLocalCursor = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                m_Dragging = false;
            }
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            Vector2 localCursor;
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null
                || !RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out localCursor))
            {
                return;
            }
            UpdateBounds();
            Vector2 position = m_ContentStartPosition + (localCursor - m_PointerStartLocalCursor);
            Vector2 offset = CalculateOffset(position - m_Content.anchoredPosition);
            position += offset;
            if (m_MovementType == MovementType.Elastic)
            {
                if (offset.x != 0)
                    position.x = position.x - RubberDelta(offset.x, m_ViewMax.x - m_ViewMin.x);
                if (offset.y != 0)
                    position.y = position.y - RubberDelta(offset.y, m_ViewMax.y - m_ViewMin.y);
            }
            SetContentAnchoredPosition(position);
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || m_Content == null)
            {
                return;
            }
            UpdateBounds();
            Vector2 delta = data.scrollDelta;
            delta.y *= -1;
            if (m_Vertical && !m_Horizontal)
            {
                if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
                    delta.y = delta.x;
                delta.x = 0;
            }
            if (m_Horizontal && !m_Vertical)
            {
                if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x))
                    delta.x = delta.y;
                delta.y = 0;
            }
            Vector2 position = m_Content.anchoredPosition + delta * m_ScrollSensitivity;
            if (m_MovementType == MovementType.Clamped)
                position += CalculateOffset(position - m_Content.anchoredPosition);
            SetContentAnchoredPosition(position);
        }

        /// <summary>
        /// Moves the content by its velocity (decaying by decelerationRate per second), brings it back
        /// inside the view unless unrestricted, and tells onValueChanged when it moved.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (m_Content == null)
            {
                return;
            }
            UpdateBounds();
            float deltaTime = Time.unscaledDeltaTime;
            Vector2 offset = CalculateOffset(Vector2.zero);
            if (!m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero))
            {
                Vector2 position = m_Content.anchoredPosition;
                for (int axis = 0; axis < 2; axis++)
                {
                    float speed = Axis(m_Velocity, axis);
                    // Elastic overshoot is removed in one frame here; the engine eases it back
                    // with SmoothDamp over its elasticity, and snaps this way only for Clamped.
                    if (m_MovementType != MovementType.Unrestricted && Axis(offset, axis) != 0)
                    {
                        position = WithAxis(position, axis, Axis(position, axis) + Axis(offset, axis));
                        speed = 0;
                    }
                    else if (m_Inertia)
                    {
                        speed *= Mathf.Pow(m_DecelerationRate, deltaTime);
                        if (Mathf.Abs(speed) < 1)
                            speed = 0;
                        position = WithAxis(position, axis, Axis(position, axis) + speed * deltaTime);
                    }
                    else
                    {
                        speed = 0;
                    }
                    m_Velocity = WithAxis(m_Velocity, axis, speed);
                }
                if (m_MovementType == MovementType.Clamped)
                {
                    position += CalculateOffset(position - m_Content.anchoredPosition);
                }
                SetContentAnchoredPosition(position);
            }
            if (m_Dragging && m_Inertia && deltaTime > 0f)
            {
                Vector2 newVelocity = (m_Content.anchoredPosition - m_PrevPosition) / deltaTime;
                m_Velocity = Vector2.Lerp(m_Velocity, newVelocity, deltaTime * 10);
            }
            // This stub fires onValueChanged only when the content position moves; the engine also
            // fires it when the view or content bounds change.
            if (m_Content.anchoredPosition != m_PrevPosition)
            {
                m_PrevPosition = m_Content.anchoredPosition;
                m_OnValueChanged.Invoke(normalizedPosition);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Content != null)
            {
                m_PrevPosition = m_Content.anchoredPosition;
            }
        }

        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }
    }
}
