// Stand-in for the engine's text package (TextMesh Pro): TMP_InputField holds its text. No keyboard
// feeds it; setting text tells onValueChanged, and ending the edit tells onEndEdit. Its members are
// those of InputField, in UnityEngine.UI.InputFieldBase.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : InputFieldBase
    {
    }
}
