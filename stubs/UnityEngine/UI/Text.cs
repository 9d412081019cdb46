// Stand-in for the game engine's UI package: Text, holding its string (nothing is drawn).
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                var newText = value ?? string.Empty;
                if (m_Text != newText)
                {
                    m_Text = newText;
                    SetVerticesDirty();
                }
            }
        }
    }
}
