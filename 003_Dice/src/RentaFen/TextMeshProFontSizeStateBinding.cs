/*
 * Switches the sibling TextMeshPro text between named font size presets. A bound string picks a
 * preset by name, and a bound int picks one by list position. Each preset sets the size, the
 * auto-size flag and the min and max sizes together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace RentaFen
{
	[RequireComponent(typeof(TextMeshProUGUI))]
	public class TextMeshProFontSizeStateBinding : PropertyBinding
	{
		/// <summary>
		/// One inspector-editable preset; the min and max apply when canAutoSize turns on
		/// auto-sizing.
		/// </summary>
		[Serializable]
		public class FontSizeState
		{
			public string stateName;
			public float fontSize;
			public bool canAutoSize;
			public float minimumFontSize;
			public float maximumFontSize;
		}

		[SerializeField]
		[Tooltip("The different font size states that can be cycled through")]
		private List<FontSizeState> _fontSizeStates;

		private TextMeshProUGUI _textComponent;

		protected override void Start ()
		{
			_textComponent = GetComponent<TextMeshProUGUI>();

			base.Start ();
		}

		protected override void ReceiveValue (object val)
		{
			// Values are acted on only when at least two presets are configured; null is ignored.
			if (val != null && _fontSizeStates.Count > 1)
			{
				int stateIndex = -1;

				// The types must match exactly, so values such as a long or a float keep index -1
				// and produce the warning.
				if (val.GetType() == typeof(string))
				{
					string stateName = (string)val;
					// FindIndex returns the first preset with that name, or -1 when none matches.
					stateIndex = _fontSizeStates.FindIndex(state => state.stateName == stateName);
				}
				else if (val.GetType() == typeof(int))
				{
					stateIndex = (int)val;
				}

				if (IsValidStateIndex(stateIndex))
				{
					SetFontSizeState(stateIndex);
				}
				else
				{
					Debug.LogWarning("FontSizeState not found", this);
				}
			}
		}

		private bool IsValidStateIndex(int index)
		{
			return index >= 0 && index < _fontSizeStates.Count;
		}

		private void SetFontSizeState(int stateIndex)
		{
			SetFontSizeState(_fontSizeStates[stateIndex]);
		}

		private void SetFontSizeState(FontSizeState state)
		{
			_textComponent.fontSize = state.fontSize;
			_textComponent.enableAutoSizing = state.canAutoSize;
			_textComponent.fontSizeMin = state.minimumFontSize;
			_textComponent.fontSizeMax = state.maximumFontSize;
		}
	}
}
