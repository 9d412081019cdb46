/*
 * Binds a TextMeshPro input field both ways. Incoming values are formatted into the field. Edits
 * are sent back on every change and when editing ends, and the end of editing can also trigger a
 * named method on this object and its ancestors.
 */
using UnityEngine;
using TMPro;

namespace RentaFen
{
	[RequireComponent(typeof(TMP_InputField))]
	public class TextMeshProInputFieldBinding : PropertyBinding
	{
		public string format;

		private TMP_InputField field;

		[SerializeField]
		private string _endEditMethod;

		protected override void Start ()
		{
			field = GetComponent<TMP_InputField>();

			// After sending the final text, _endEditMethod is sent up the hierarchy, and no
			// receiver is required.
			field.onEndEdit.AddListener(delegate(string value)
			{
				SendValue(field.text);
				if (!string.IsNullOrEmpty(_endEditMethod))
				{
					SendMessageUpwards(_endEditMethod, SendMessageOptions.DontRequireReceiver);
				}
			});

			// Sends on every keystroke, so the bound value tracks the field as it is typed.
			field.onValueChanged.AddListener(delegate(string value)
			{
				SendValue(field.text);
			});

			base.Start ();
		}

		protected override void ReceiveValue (object val)
		{
			string valAsString = string.Empty;

			if (val != null)
			{
				if (!string.IsNullOrEmpty(format))
				{
					// The value is passed to the formatter as is, so numeric format
					// specifiers apply here.
					valAsString = string.Format("{0:" + format + "}", val);
				}
				else
				{
					valAsString = val.ToString();
				}
			}

			// A null value clears the field.
			field.text = valAsString;
		}

		/// <summary>
		/// Pushes the field's current text after the base commit.
		/// </summary>
		public override void CommitChanges ()
		{
			base.CommitChanges ();
			SendValue(field.text);
		}
	}
}
