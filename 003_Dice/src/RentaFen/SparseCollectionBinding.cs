using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace RentaFen
{
	/// <summary>
	/// Collection binding that intelligently loads/unloads items to allow for very large lists of
	/// data to be handled.
	/// 
	/// This code will cause your collection to fetch its data in chunks of a pageSize you
	/// configure as it is scrolled.
	/// </summary>
	public class SparseCollectionBinding : PropertyBinding
	{
		[Tooltip("The prefab that will be instantiated for each item in the bound collection")]
		public GameObject itemPrefab;
		
		[Tooltip("The number of bound items to keep loaded and active in the container at any one time. This should be at least twice as many items as can be visible to the user at any one time.")]
		public int pageSize;

		[Tooltip("Optional scroll rect containing the content")]
		public ScrollRect scrollRect;

		/// <summary>
		/// Item views in on-screen order; views are recycled between head and tail instead of being
		/// created per data item, up to pageSize*2 of them.
		/// </summary>
		List<SparseItem> sparseItems;

		RectTransform rectTransform;

		ISparseCollectionViewModel sparseCollectionViewModel;
		
		/// <summary>
		/// Data indices shown by the first and last entries of sparseItems.
		/// </summary>
		private int lastItemIndex;

        private int firstItemIndex;

		class SparseItem
		{
			internal GameObject Item { get; set; }
			internal int Index { get; set; }
            internal ViewModel ViewModel { get; set; }
		}

		protected override void Start ()
		{
			base.Start ();

			if (pageSize==0)
			{
				Debug.LogWarning("Please enter a value for pageSize on the inspector for this SparseCollectionBinding", this);
			}

			rectTransform = GetComponent<RectTransform>();

			if (itemPrefab == null)
			{
				Debug.LogWarning("CollectionBinding has no itemPrefab assigned so it won't do anything", this);
			}

            if (scrollRect != null)
			{

                scrollRect.onValueChanged.AddListener(
				(newPos) =>
				{
                    // Normalised vertical position: 0 is the bottom, 1 the top. Below 0.4 pages
                    // forward, above 0.6 pages back; the band between avoids reloading on every
                    // small scroll.
                    if(newPos.y <= 0.4f)
                    {
                        LoadTail();
                    }
                    else if(newPos.y >= 0.6f)
                    {
                        LoadHead();
                    }
				}
				);

			}
				                               
		}
        
        private void LoadTail()
        {
            // Moves a third of the page, e.g. pageSize 30 recycles 10 views per step, clamped so
            // lastItemIndex never passes Count - 1.
            int numToAdd = pageSize / 3;

            //If we are at the end of the list, load nothing
            if(lastItemIndex + numToAdd > sparseCollectionViewModel.Count - 1)
            {
                numToAdd = sparseCollectionViewModel.Count - lastItemIndex - 1;
            }

            if(numToAdd > 0)
            {
                //Start ugly weird single frame hack
                float startingHeight = rectTransform.rect.height;

                //Deactivate first page quarter
                for(int i = 0; i < numToAdd; ++i)
                {
                    sparseItems[i].Item.SetActive(false);
                }

                Canvas.ForceUpdateCanvases();

                float popupAmount = startingHeight - this.GetComponent<RectTransform>().rect.height;
                //End ugly weird single frame hack

                //Start taking out that top card! Pop pop!

                List<SparseItem> toReactivate = new List<SparseItem>(numToAdd);
                for(int i = 0; i < numToAdd; ++i)
                {
                    //Move the item to the bottom of the list
                    sparseItems[i].Item.transform.SetAsLastSibling();
                    sparseItems[i].Item.SetActive(true);
                    toReactivate.Add(sparseItems[i]);

                    var itemToUpdate = sparseItems[i];

                    //Pull new data in(or tell the UI we don't have it yet and to give us a null so it can display a loading indicator)
                    int index = lastItemIndex + i + 1;
                    // Clearing first lets the item show a loading state; the callback may arrive
                    // later, after the view has moved again.
                    itemToUpdate.ViewModel.SetData(null);
                    sparseCollectionViewModel.LoadItem(index, delegate(object data)
                        {
                            if(itemToUpdate.ViewModel != null)
                            {
                                itemToUpdate.ViewModel.SetData(data);
                            }
                        });
                }

                lastItemIndex += numToAdd;
                firstItemIndex += numToAdd;

                //Reorganize down to the tail
                sparseItems.RemoveRange(0, numToAdd);
                // Keeps sparseItems in the same order as the sibling order.
                sparseItems.AddRange(toReactivate);

                //Offset position for cards moving up by the card height difference
                this.transform.localPosition += Vector3.down * popupAmount;
            }
        }

        private void LoadHead()
        {
            // Mirrors LoadTail: recycles bottom views to the top, clamped so firstItemIndex never
            // goes below 0.
            int numToAdd = pageSize / 3;

            //If we are at the top of the list, load nothing
            if(firstItemIndex - numToAdd < 0)
            {
                numToAdd = firstItemIndex;
            }

            if(numToAdd > 0)
            {
                //Start ugly weird single frame hack
                float startingHeight = rectTransform.rect.height;

                //Deactivate last page quarter
                for(int i = sparseItems.Count - numToAdd; i < sparseItems.Count; ++i)
                {
                    sparseItems[i].Item.SetActive(false);
                }

                Canvas.ForceUpdateCanvases();
                
                float popupAmount = startingHeight - this.GetComponent<RectTransform>().rect.height;
                //End ugly weird single frame hack

                List<SparseItem> toReactivate = new List<SparseItem>(numToAdd);

                //Move the item to the top of the list
                firstItemIndex -= numToAdd;
                // Walks from the last view backwards so each SetAsFirstSibling keeps the moved
                // views in their original relative order.
                for(int i = sparseItems.Count - 1; i >= sparseItems.Count - numToAdd; --i)
                {
                    sparseItems[i].Item.transform.SetAsFirstSibling();
                }

                //Activate and update them
                for(int i = sparseItems.Count - numToAdd, j = 0; i < sparseItems.Count; ++i, ++j)
                {
                    sparseItems[i].Item.SetActive(true);
                    toReactivate.Add(sparseItems[i]);

                    var itemToUpdate = sparseItems[i];

                    //Pull new data in(or tell the UI we don't have it yet and to give us a null so it can display a loading indicator)
                    int index = firstItemIndex + j;
                    itemToUpdate.ViewModel.SetData(null);
                    sparseCollectionViewModel.LoadItem(index, delegate(object data)
                        {
                            if(itemToUpdate.ViewModel != null)
                            {
                                itemToUpdate.ViewModel.SetData(data);
                            }
                        });
                }

                lastItemIndex -= numToAdd;

                //Reorganize down to the head
                sparseItems.RemoveRange(sparseItems.Count - numToAdd, numToAdd);
                sparseItems.InsertRange(0, toReactivate);

                //Offset position for cards moving down by the card height difference
                this.transform.localPosition -= Vector3.down * popupAmount;
            }
        }

		void LoadInitialPage()
		{
			// If we are bound to collection with enough data to fill two pages, 
			//then create the items in the collection, and then lazily load up to the pageSize no of items into it
			if(sparseCollectionViewModel.Count > 0)
			{
				if (sparseItems == null)
					sparseItems = new List<SparseItem>(pageSize);
		
                // Creates up to two pages of views, fewer when the collection is shorter.
                for (int i = sparseItems.Count; i < pageSize*2 && i < sparseCollectionViewModel.Count; i++)
				{
					var newItem = (GameObject)GameObject.Instantiate(itemPrefab);
					newItem.name += " (" + i + ")";

					sparseItems.Add(new SparseItem()
					    {
					        Item = newItem,
					        Index = i,
					        ViewModel = newItem.GetComponent<ViewModel>()
					    });
					// The item is parented with worldPositionStays, so scale is reset afterwards
					// to avoid the canvas scale leaking into it.
					newItem.transform.SetParent(this.transform, true);
                    //If items are placed on different z layers, our collection won't know how big it is and will fail to contain its children if the list overflows
                    newItem.transform.localPosition = new Vector3(newItem.transform.localPosition.x, newItem.transform.localPosition.y, 0);
					newItem.transform.SetAsLastSibling();
                    //Fancy trick to enforce ui size calculations
					newItem.transform.localScale = Vector3.one;
				}
			}

			// Runs even when sparseItems was already built, reloading the indices currently shown;
			// if Count is 0 and no views exist, sparseItems is null here.
			for (int i = 0; i < pageSize*2 && firstItemIndex + i < sparseCollectionViewModel.Count; i++)
			{
				int slot = i;
				int index = firstItemIndex + i;
                sparseCollectionViewModel.LoadItem(index,
				    delegate(object data)
				    {
				        // Guards against callbacks for indices that have no view.
				        if (slot < sparseItems.Count && sparseItems[slot].ViewModel != null)
				        {
				            sparseItems[slot].ViewModel.SetData(data);
				        }
				    }
				);
			}

			// Clamped to Count - 1 when the collection holds fewer than two pages.
			lastItemIndex = firstItemIndex + pageSize*2 - 1;

			if (lastItemIndex>sparseCollectionViewModel.Count-1)
			{
				lastItemIndex = sparseCollectionViewModel.Count-1;
			}
		}
        
		/// <summary>
		/// Requires the bound ViewModel to implement ISparseCollectionViewModel; otherwise nothing
		/// loads.
		/// </summary>
		protected override void OnBound()
		{
			sparseCollectionViewModel = viewModel as ISparseCollectionViewModel;
			
			if (sparseCollectionViewModel==null)
			{
				Debug.LogWarning ("SparseCollectionBinding is bound to a ViewModel that is not an <i>ISparseCollectionViewModel</i>", this);
			}
			else
			{
				LoadInitialPage();

				// A change to Count re-runs the initial load so a list that was empty gets its
				// views created.
				viewModel.AddOnPropertyChangedListener (delegate(string name, object newVal) 
				    {
				        if (name=="Count") 
				        {
				            //Count property updated, might have no new data, might have new stuff.
				            //This will create new item handler nodes if the previous data was null.
				            LoadInitialPage();
				        }
				    }
				);
			}
		}
	}
}
