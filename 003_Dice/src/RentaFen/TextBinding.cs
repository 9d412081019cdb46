/*
 * Writes a bound value into a sibling UI Text. The value is formatted, then cut at the first
 * terminator, then shortened to a maximum length ending in a suffix; a null value clears the text.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using TMPro;

namespace RentaFen
{
	[RequireComponent(typeof(Text))]
	public class TextBinding : PropertyBinding
	{
		public string format;

		public string terminator;

		public int truncateLength;

		public string truncateSuffix;
		
		protected Text text;

		protected override void Start ()
		{
			text = GetComponent<Text> ();

			base.Start ();
		}

		protected override void ReceiveValue (object val)
		{
			string valAsString = string.Empty;

			if (val!=null)
			{
				if (!string.IsNullOrEmpty(format))
				{
					// A format holding braces and a 0, such as "Score: {0}", is used as a full
					// composite format; anything else is a specifier, so "N2" becomes "{0:N2}" and
					// 1234.5 shows as 1,234.50 in an English culture.
					if(format.Contains("{") && format.Contains("}") && format.Contains("0"))
					{
						valAsString = string.Format(format, val);
					}else
					{
						valAsString = string.Format("{0:" + format + "}", val);
					}
						
				}
				else
				{
					valAsString = val.ToString();
				}

				// Check if we need to truncate at a terminator
				if (!string.IsNullOrEmpty(terminator))
				{
					// Lets an inspector value typed as backslash-n or backslash-t match a real
					// newline or tab.
					string actualTerminator = terminator.Replace("\\n", "\n").Replace("\\t","\t");
					int terminatorIndex = valAsString.IndexOf(actualTerminator);
					if (terminatorIndex>=0)
					{
						valAsString = valAsString.Substring(0,terminatorIndex);
					}
				}

				// Check it we need to truncate
				if ((truncateLength>0) && (valAsString.Length>truncateLength))
				{
					// The suffix counts toward the limit: with truncateLength 10 and suffix "..."
					// the text keeps 7 characters plus the suffix, 10 in all.
					int truncateAtIndex = truncateLength - truncateSuffix.Length ;
					valAsString = valAsString.Substring(0,truncateAtIndex) + truncateSuffix;
				}
					
			}

			text.text = valAsString;
		}
	}
}
