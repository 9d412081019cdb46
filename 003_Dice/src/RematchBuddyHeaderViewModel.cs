/*
 * Header view model that receives a string through SetData and exposes it as the bindable
 * HeaderTitle.
 */
using System;
using RentaFen;

public class RematchBuddyHeaderViewModel : ViewModel
{

	private string _headerTitle;

	[SupportedDataTypes(new Type[]
	{
		typeof(string)
	})]
	public override void SetData(object data)
	{
		this.HeaderTitle = (string)data;
	}

	public string HeaderTitle
	{
		get
		{
			return this._headerTitle;
		}
		set
		{
			this._headerTitle = value;
			this.RaisePropertyChanged("HeaderTitle", this.HeaderTitle);
		}
	}
}
