/*
 * True only when the view model's object is active, it reports itself visible, and it is the
 * current top of the root view stack.
 */
using RentaFen;
using TorneVik.Client.Services;
using TorneVik.Common;

public static class ViewModelExtensions
{
	public static bool IsActiveAndOnTopOfViewStack(this ViewModel model)
	{
		if (!model.gameObject.activeInHierarchy || !model.IsVisible) {
			return false;
		}

		var rootViewManager = CommonServiceFactory.GetService<RootViewStack>();
		return rootViewManager.Current == model;
	}
}
