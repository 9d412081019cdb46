/*
 * Implements IToaster by ignoring every ShowToast call, so nothing appears.
 */
using UnityEngine;

namespace RentaFen
{
	public class StubToaster : IToaster
	{
		public void ShowToast(string text)
		{
		}
	}
}
