/*
 * Holds a toast's text and raises a Text change notification with the new value on every set.
 */
using UnityEngine;
using UnityEngine.UI;
using RentaFen;

public class ToastViewModel : ViewModel
{
	string text;

	protected override void Start ()
	{
		base.Start ();
	}

	public string Text
	{
		get
		{
			return text;
		}
		set
		{
			text = value;
			RaisePropertyChanged("Text", Text);
		}
	}
}
