/*
 * Holds two TextMeshPro bindings. TextMeshProBinding applies the same format, terminator and
 * truncation steps as TextBinding before setting the text. TextMeshProColorBinding sets the text
 * colour from Color or Color32 values and ignores any other value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace RentaFen
{
	[RequireComponent(typeof(TextMeshProUGUI))]
	public class TextMeshProBinding : PropertyBinding
	{
		public string format;
		
		public string terminator;
		
		public int truncateLength;
		
		public string truncateSuffix;
		
		private TextMeshProUGUI text;
		
		protected override void Start ()
		{
			text = GetComponent<TextMeshProUGUI> ();
			
			base.Start ();
		}
		
		protected override void ReceiveValue (object val)
		{
			string valAsString = string.Empty;
			
			if (val!=null)
			{
				if (!string.IsNullOrEmpty(format))
				{
					// Braces plus a 0 mark a composite format such as "{0} pts"; otherwise the
					// format is a specifier wrapped as "{0:format}", so "F1" shows 2.345 as 2.3.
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
					// Converts escaped backslash-n and backslash-t typed in the inspector into
					// real newline and tab characters before searching.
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
					// Example: truncateLength 8 with suffix ".." keeps 6 characters, so
					// "Adventurer" becomes "Advent..".
					int truncateAtIndex = truncateLength - truncateSuffix.Length ;
					valAsString = valAsString.Substring(0,truncateAtIndex) + truncateSuffix;
				}
				
			}
			
			// A null value ends up here as an empty string, clearing the text.
			text.text = valAsString;
		}
	}
	
	public class TextMeshProColorBinding : PropertyBinding
	{
		TextMeshProUGUI textComponent;
		
		protected override void Start ()
		
		{
			textComponent = GetComponent<TextMeshProUGUI>();
			if (textComponent == null)
			{
				Debug.LogWarning("Binding has no text mesh pro component to operate on - will be ignored", this);
			}
			base.Start ();
		}
		
		protected override void ReceiveValue (object val)
		{
			if (val is Color && textComponent != null) 
			{
				textComponent.color = (Color)val;
			}
			else if (val is Color32 && textComponent != null) 
			{
				// Color32 holds 0 to 255 bytes; the cast scales them to 0 to 1 floats, so 255
				// becomes 1.0.
				textComponent.color = (Color)(Color32)val;
			}
		}
	}
}
