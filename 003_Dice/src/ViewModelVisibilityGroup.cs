using UnityEngine;
using System.Collections;

using RentaFen;

public class ViewModelVisibilityGroup : MonoBehaviour
{
	/// <summary>
	/// Showing a child hides every sibling view model; hiding one only schedules the next-frame
	/// check.
	/// </summary>
	public void HandleChildViewModelVisible(ViewModel visibleChild, bool isVisible)
	{
		if (isVisible) {
			for (int i = 0; i < transform.childCount; ++i)
			{
				ViewModel childVm = transform.GetChild(i).GetComponent<ViewModel>();
				if (childVm != null && childVm != visibleChild) {
					childVm.IsVisible = false;
				}
			}
			
			// Remembered so the check can bring this child back if nothing else is visible.
			_previousVisibleChild = visibleChild;
		}
		
		StartCoroutine( EnsureOneVisible() );
	}
	
	public void HandleChildAdded(GameObject go)
	{
		// Check whether the child added was a view model that is already visible (parent becomes visible first, then children get added with
		// no further event firings telling them that their parent is now visible)
		ViewModel vm = go.GetComponent<ViewModel>();
		// Treat an already visible newcomer as just shown, so its siblings get hidden.
		if (vm != null && vm.IsVisible) {
			HandleChildViewModelVisible(vm, true);
		}
		
		StartCoroutine( EnsureOneVisible() );
	}
	
	// Just because a child view model hasn't become visible yet, doesn't mean that nothing is visible. The child view model could still be initialising
	// and become visible shortly afterwards.
	// This method handles it cleanly by yielding first and checking on the next frame then continuing if no child is visible rather than choosing one arbitrarily
	IEnumerator EnsureOneVisible()
	{
		// While a check is pending, the next call clears the flag and ends without checking.
		if (_isEnsuringOneVisible) {
			_isEnsuringOneVisible = false;
			yield break;
		}
		
		_isEnsuringOneVisible = true;
		
		// On the next frame...
		yield return null;
		
		bool anyVisible = false;
		
		// Check if anything is visible
		for (int i = 0; i < transform.childCount; ++i)
		{
			ViewModel childVm = transform.GetChild(i).GetComponent<ViewModel>();
			// A child on an inactive GameObject counts as hidden even if IsVisible is true.
			if (childVm != null && childVm.IsVisible && childVm.gameObject.activeInHierarchy) {
				anyVisible = true;
				break;
			}
		}
		
		// If not, lets find something to make visible
		if (!anyVisible) {
			// If we have a child VM that was previously visible then make it visible
			for (int i = 0; i < transform.childCount; ++i)
			{
				ViewModel childVm = transform.GetChild(i).GetComponent<ViewModel>();
				// The remembered child is restored only if it is still under this transform and
				// active.
				if (childVm != null && childVm == _previousVisibleChild && childVm.gameObject.activeInHierarchy) {
					childVm.IsVisible = true;
					anyVisible = true;
					break;
				}
			}
			
			// If still can't find a child VM to make visible then just make the first one visible
			if (!anyVisible) {
				for (int i = 0; i < transform.childCount; ++i)
				{
					ViewModel childVm = transform.GetChild(i).GetComponent<ViewModel>();
					if (childVm != null && childVm.gameObject.activeInHierarchy) {
						childVm.IsVisible = true;
						break;
					}
				}		
			}
		}
		
		_isEnsuringOneVisible = false;
	}
	
	ViewModel _previousVisibleChild = null;
	bool _isEnsuringOneVisible = false;
}
