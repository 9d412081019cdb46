using UnityEngine;
using UnityEngine.UI;

namespace RentaFen
{
	/// <summary>
	/// Paged view that builds one tab button per page.
	/// </summary>
	public class TabbedViewModel : PagedViewModel
	{
		/// <summary>
		/// Prefab for a button or toggle
		/// </summary>
		public GameObject tabButtonPrefab;
		/// <summary>
		/// Parent folder for tabs.
		/// </summary>
		public GridLayoutGroup tabButtonsContainer;

		protected override void Start ()
		{
			base.Start ();
			// Tabs are built after base.Start, which is expected to fill pages.
			foreach (var page in pages) {
				CreateTabButton(page);
			}
		}

		/// <summary>
		/// Deselecting does nothing; only selecting a tab changes the page.
		/// </summary>
		public void SetIsSelected (bool isSelected, object page)
		{
			if (isSelected)
			{
				TransitionToPage((ViewModel)page);
			}
		}
		
		public bool GetIsSelected (object page)
		{
			return (CurrentPage == page);
		}
		
		public string GetTabTitle (object page)
		{
			return ((ViewModel)page).ViewTitle;
		}

		private void CreateTabButton (ViewModel page)
		{
			GameObject tabButton = Instantiate(tabButtonPrefab);
			foreach (PropertyBinding pb in tabButton.GetComponentsInChildren<PropertyBinding>())
			{
				// Every binding under the button is tagged with its page, so titles and selection
				// resolve per tab.
				pb.bindingTag = page;
			}
			// Passing false keeps the prefab's local layout values instead of its world position.
			tabButton.transform.SetParent(tabButtonsContainer.transform, false);
			{
				// If the tabButtonPrefab evenutally becomes a toggle, we won't have to mess with this.
				Button button = tabButton.GetComponent<Button>();
				if (button != null)
				{
					button.onClick.AddListener(() => {
						TransitionToPage(page);
					});
				}
				else
				{
					Toggle toggle = tabButton.GetComponent<Toggle>();
					if (toggle != null)
					{
						// Toggles get no click listener; they join the nearest ToggleGroup above
						// them and rely on SetIsSelected through their bindings.
						toggle.group = toggle.GetComponentInParent<ToggleGroup>();
					}
				}
			}
		}
	}
}
