/*
 * Tints this object's Graphic with a pressed color while a pointer is held on it, and restores the
 * color captured at Start when the pointer lifts or leaves. The tint is deferred: pointer-down
 * starts a coroutine that waits 0.1 seconds and applies the color only if the pointer is still
 * down and has barely moved. Because of that check, a drag that begins on the object does not
 * flash the pressed color. Each color change is broadcast as a SetColorPressed or
 * SetColorUnpressed message, and pointer events can optionally be forwarded to the parent
 * hierarchy.
 */
#pragma warning disable 0168, 0219

using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using RentaFen;

namespace Dice.Client
{
    /// <summary>
    /// Colors the accompanying graphic component when this object is pressed
    /// </summary>
    public class PressedGraphicColorer : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler
    {
        [SerializeField] private Color _pressedColor = Color.white;
        /// <summary>
        /// When set, color messages go to the parent's whole hierarchy, which includes this object
        /// and its siblings, instead of only this object's hierarchy.
        /// </summary>
        [SerializeField] private bool _broadcastToParent;
        /// <summary>
        /// Forwards each pointer event to the parent hierarchy after handling it here, so handlers
        /// above this object still receive them.
        /// </summary>
        [SerializeField] private bool _sendPointerEventsToParent;

        private Graphic _graphic;
        private ThemeColorDatabaseAccessor _themeColorDatabaseAccessor;
        private ThemeColorDatabaseButtonAccessor _themeColorDatabaseButtonAccessor;
        /// <summary>
        /// The color restored on unpress; it is captured once in Start, so later theme changes are
        /// not picked up.
        /// </summary>
        private Color _origColor;
        /// <summary>
        /// Re-entry guard: BroadcastMessage also reaches SetColorPressed and SetColorUnpressed on
        /// this component, which would otherwise call back into itself without end.
        /// </summary>
        private bool _isSettingColor;

        private bool _isPointerDown;

        private Coroutine _handleDownRoutine;

        public Color PressedColor
        {
            get { return _pressedColor; }
        }

        private void Awake()
        {
            _themeColorDatabaseAccessor = GetComponent<ThemeColorDatabaseAccessor>();
            _themeColorDatabaseButtonAccessor = GetComponent<ThemeColorDatabaseButtonAccessor>();
        }

        private void Start () 
		{
			_graphic = GetComponent<Graphic>();
			_origColor = GetGraphicColor();
		}

        /// <summary>
        /// Only affects later presses; a tint that is already applied stays until the object is
        /// unpressed.
        /// </summary>
        public void UpdatePressedColor(Color newPressedColor)
        {
            _pressedColor = newPressedColor;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Repeated down events while already pressed start no new timer, and any earlier timer
            // is stopped, so only one check is ever pending.
            if (!_isPointerDown)
            {
                _isPointerDown = true;

                if (_handleDownRoutine != null)
                {
                    StopCoroutine(_handleDownRoutine);
                }

                _handleDownRoutine = StartCoroutine(HandlePointerDownDeferred());
            }

            if (_sendPointerEventsToParent)
            {
                ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.pointerDownHandler);
            }
        }

        private IEnumerator HandlePointerDownDeferred()
        {
            // The move tolerance scales with screen width, clamped to 10 to 60 pixels. A 1080-wide
            // screen gives 43.2; a 2560-wide screen gives 102.4, clamped to 60; a 200-wide screen
            // gives 8, raised to 10.
            float moveThreshold = Mathf.Clamp(Screen.width / 25f, 10f, 60f);
            Vector2 startPos = MojoApplication.Instance.Input.PointerPos;
            yield return new WaitForSeconds(0.1f);

            // Up or exit during the wait clears _isPointerDown, so a tap that lifts within 0.1
            // seconds never shows the pressed color.
            if (_isPointerDown)
            {
                float dist = (MojoApplication.Instance.Input.PointerPos - startPos).magnitude;
                if (dist <= moveThreshold)
                {
                    SetColorPressed();
                }
            }
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (_isPointerDown)
            {
                SetColorUnpressed();
                _isPointerDown = false;
            }

            if(_sendPointerEventsToParent)
            {
                ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.pointerExitHandler);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (_isPointerDown)
            {
                _isPointerDown = false;
                SetColorUnpressed();
            }

            if(_sendPointerEventsToParent)
            {
                ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.pointerUpHandler);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if(_sendPointerEventsToParent)
            {
                ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.pointerEnterHandler);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if(_sendPointerEventsToParent)
            {
                ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.pointerClickHandler);
            }
        }

        /// <summary>
        /// On first activation OnEnable runs before Start, so _graphic is still null and only the
        /// messages go out; on later enables this clears any leftover tint.
        /// </summary>
        private void OnEnable()
        {
            SetColorUnpressed();
        }

		private void SetColorPressed()
		{
			if(!_isSettingColor)
			{
				_isSettingColor = true;
				SetGraphicColor(_pressedColor);
				
				Broadcast("SetColorPressed");
				
				_isSettingColor = false;
			}
		}

		private void SetColorUnpressed()
		{
			if(!_isSettingColor)
			{
				_isSettingColor = true;
				SetGraphicColor(_origColor);

                Broadcast("SetColorUnpressed");
				
				_isSettingColor = false;
			}
		}

        private void Broadcast(string messageName)
        {
            if(_broadcastToParent)
            {
                transform.parent.gameObject.BroadcastMessage(messageName, SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                BroadcastMessage(messageName, SendMessageOptions.DontRequireReceiver);
            }
        }

		private void SetGraphicColor(Color c)
		{
			if( _graphic != null )
			{
                // Text Mesh Pro text is colored through its own color property; any other Graphic
                // uses Graphic.color.
                var textMeshPro = _graphic as TMPro.TextMeshProUGUI;
                if (textMeshPro != null)
                {
                    textMeshPro.color = c;
                }
                else
                {
				    _graphic.color = c;
                }
			}
		}
		
		/// <summary>
		/// Takes the color from a theme color accessor first, then from the Graphic itself, and
		/// returns white when neither exists.
		/// </summary>
		private Color GetGraphicColor()
		{
            Color result = Color.white;
            if (_themeColorDatabaseAccessor != null)
            {
                // Dealing with a script execution order snafu
                _themeColorDatabaseAccessor.ForceUpdateColor();
                result = _themeColorDatabaseAccessor.GetColorValue();
            }
            else if (_themeColorDatabaseButtonAccessor != null)
            {
                // Dealing with a script execution order snafu
                _themeColorDatabaseButtonAccessor.ForceUpdateColor();
                result = _themeColorDatabaseButtonAccessor.GetIdleColorValue();
            }
            else if (_graphic != null)
            {
                var textMeshPro = _graphic as TMPro.TextMeshProUGUI;
                if (textMeshPro != null)
                {
                    result = textMeshPro.color;
                }
                else
                {
                    result = _graphic.color;
                }
            }
		    return result;
		}
    }
}
