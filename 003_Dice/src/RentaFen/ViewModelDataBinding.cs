/*
 * Passes each bound value into the ViewModel on the same GameObject through SetData.
 */
using UnityEngine;

namespace RentaFen
{
	[RequireComponent(typeof(ViewModel))]
	public class ViewModelDataBinding : PropertyBinding
	{
		private ViewModel _targetViewModel;

		protected override void Start()
		{
			_targetViewModel = GetComponent<ViewModel>();

			base.Start();
		}

		protected override void ReceiveValue(object val)
		{
			_targetViewModel.SetData(val);
		}
	}
}
