// Stand-in for the game engine's UI package: InputField, holding its text. No keyboard feeds it;
// setting text tells onValueChanged, and ending the edit tells onEndEdit, as in the engine.
// InputFieldBase (not an engine name) holds what InputField and TMPro's TMP_InputField share.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : InputFieldBase
    {
    }

    public abstract class InputFieldBase : Selectable, ISubmitHandler, IDeselectHandler
    {
        [System.Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [System.Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] protected string m_Text = string.Empty;
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public string text
        {
            get { return m_Text; }
            set
            {
                var newText = value ?? string.Empty;
                if (m_Text != newText)
                {
                    m_Text = newText;
                    m_OnValueChanged.Invoke(m_Text);
                }
            }
        }

        public bool isFocused { get; private set; }

        public void ActivateInputField()
        {
            if (IsActive() && IsInteractable())
            {
                // Focus is immediate here; Unity only marks the field and focuses it on its next
                // update.
                isFocused = true;
            }
        }

        public void DeactivateInputField()
        {
            if (isFocused)
            {
                isFocused = false;
                m_OnEndEdit.Invoke(m_Text);
            }
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            DeactivateInputField();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }
    }
}
