/*
 * Two-way binding for the sibling InputField. Bound values are written into the field, optionally
 * through a format string, and the field's text is pushed back to the view model when editing ends
 * or when CommitChanges is called.
 */
using UnityEngine;
using UnityEngine.UI;
using Dice.Client;

namespace RentaFen {
	[RequireComponent(typeof(UnityEngine.UI.InputField))]
	public class InputFieldBinding : PropertyBinding {

        public string format;

		private InputField field;

		protected override void Start() {
			field = GetComponent<InputField>();
			field.onEndEdit.AddListener(delegate {
                SendValue(field.text);
            });

			base.Start();
		}

		protected override void ReceiveValue (object val) {
            string value = string.Empty;
            if (val != null)
            {
                // With the format "F1", a value of 3.14159 shows as "3.1"; a null value always
                // clears the field.
                if (!string.IsNullOrEmpty(format))
                {
                    // The value is formatted as-is, so a numeric format
                    // such as "N2" applies to it.
                    value = string.Format("{0:" + format + "}", val);
                }
                else
                {
                    value = val.ToString();
                }
            }
            field.text = value;
        }

        public override void CommitChanges ()
        {
            base.CommitChanges ();
            SendValue(field.text);
        }
    }
}
