// Stand-in for the Facebook SDK example scenes' menu base (Facebook.Unity.Example.MenuBase): a component
// that draws a menu with the engine's immediate-mode GUI. No GUI is drawn here, so no button is ever pressed
// and a text field keeps its text.
using UnityEngine;

namespace Facebook.Unity.Example
{
    public abstract class MenuBase : MonoBehaviour
    {
        protected abstract void GetGui();

        protected bool Button(string label)
        {
            return false;
        }

        protected void LabelAndTextField(string label, ref string text)
        {
        }

        protected void HandleResult(IResult result)
        {
            string response;
            if (result == null)
            {
                response = "Null Response";
            }
            else if (!string.IsNullOrEmpty(result.Error))
            {
                response = "Error Response: " + result.Error;
            }
            else if (result.Cancelled)
            {
                response = "Cancelled Response";
            }
            else
            {
                response = "Success Response: " + result.RawResult;
            }
            Debug.Log(response);
        }
    }
}
