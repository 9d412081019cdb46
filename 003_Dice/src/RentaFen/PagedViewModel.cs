/*
 * Shows one child view at a time from an ordered list of pages and moves between them with one
 * shared segue. Start takes the segue from this object, or adds a WipeSegue if there is none. If
 * no pages were assigned, it fills the list from direct children that carry a ViewModel. It then
 * activates only the first page and subscribes to property changes of pages that implement IPage.
 * The next and previous calls commit the current page's changes and ask it whether leaving is
 * allowed. They then segue to the target, update currentPageIndex and raise the four navigation
 * properties so bound UI can refresh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RentaFen
{
    public class PagedViewModel : ViewModel, IPage
    {
        /// <summary>
        /// Ordered pages. When left empty, Start replaces the array with the child ViewModels in
        /// sibling order.
        /// </summary>
        public ViewModel[] pages;
        /// <summary>
        /// Index into pages of the shown page; CurrentPage returns null when it falls outside the
        /// array, as with an empty array.
        /// </summary>
        private int currentPageIndex;
        private Segue defaultSegue;

        protected override void Start()
        {
            base.Start();

            // The segue found on this object is reused for every page change, so its settings
            // apply to all of them.
            defaultSegue = GetComponent<Segue>();
            if (defaultSegue == null)
            {
                defaultSegue = gameObject.AddComponent<WipeSegue>();
            }

            if (pages == null || pages.Length == 0)
            {
                List<ViewModel> pl = new List<ViewModel>();

                for (int i = 0; i < transform.childCount; i++)
                {
                    ViewModel vm = transform.GetChild(i).GetComponent<ViewModel>();
                    if (vm != null)
                    {
                        pl.Add(vm);
                    }
                }

                pages = pl.ToArray();
            }

            currentPageIndex = 0;
            // With no pages, nothing is activated, currentPageIndex stays 0 and CurrentPage
            // returns null.
            if (pages.Length > 0)
            {
                pages[0].gameObject.SetActive(true);

                for (int i = 1; i < pages.Length; i++)
                {
                    pages[i].gameObject.SetActive(false);
                }

                foreach (ViewModel page in pages)
                {
                    // Only pages that implement IPage can block navigation, so only they are
                    // subscribed; OnCurrentPagePropertyChanged passes their changes on.
                    IPage ipage = page as IPage;
                    if (ipage != null)
                    {
                        ((ViewModel) ipage).AddOnPropertyChangedListener(OnCurrentPagePropertyChanged);
                    }
                }
            }
        }

        public void TransitionToPage(int index)
        {
            // Example: with 3 pages the valid indices are 0 to 2, so index 3 logs an error and the
            // current page stays.
            if (index < 0 || index > pages.Length - 1)
            {
                Debug.LogError("Invalid index for TransitionToPage - requested index " + index + " but must be between 0 and " + (pages.Length - 1));
                return;
            }

            TransitionToPage(pages[index]);
        }

        public void TransitionToPage(ViewModel to)
        {
            int index = FindPageIndex(to);

            if (index < 0)
            {
                Debug.LogWarning("Attempt to transition to a page that isn't contained in this PagedViewModel!", this);
                return;
            }

            ViewModel curPage = CurrentPage;
            // Picking the page already shown does nothing, so no segue runs and no property events
            // fire.
            if (to == curPage) return;

            if (curPage != null)
            {
                // The commit coroutine is started but not awaited here, unlike the next and
                // previous paths, so the segue begins in the same frame.
                StartCoroutine(curPage.CommitChanges());
                curPage.TransitionTo(defaultSegue, to);
            }
            else
            {
                // With no current page there is nothing to segue out of, so the target is given
                // the segue on its own.
                to.Transition(defaultSegue);
            }

            currentPageIndex = index;
            HandleCurrentPageChanged();
        }

        private IEnumerator TransitionToNextPageAsync()
        {
            ViewModel curPage = CurrentPage;

            // Waits for the commit to finish before asking CanNavigateToNextPage, so the answer
            // reflects the committed state.
            yield return StartCoroutine(curPage.CommitChanges());

            //  Some forms might prevent navigation
            bool isAllowed = true;
            IPage page = curPage as IPage;
            if (page != null)
            {
                isAllowed = page.CanNavigateToNextPage;
            }

            if (isAllowed)
            {
                // Example: with 3 pages at index 2, the increment gives 3, which is clamped back
                // to 2; no segue runs, but the property events still fire.
                if (++currentPageIndex > pages.Length - 1)
                {
                    currentPageIndex = pages.Length - 1;
                }
                else
                {
                    curPage.TransitionTo(defaultSegue, pages[currentPageIndex]);
                }

                HandleCurrentPageChanged();
            }
        }

        private IEnumerator TransitionToPreviousPageAsync()
        {
            ViewModel curPage = CurrentPage;

            yield return StartCoroutine(curPage.CommitChanges());

            //  Some forms might prevent navigation
            bool isAllowed = true;
            IPage page = curPage as IPage;
            if (page != null)
            {
                isAllowed = page.CanNavigateToPreviousPage;
            }

            if (isAllowed)
            {
                // Example: at index 0 the decrement gives -1, which is clamped back to 0 with no
                // segue; the property events still fire.
                if (--currentPageIndex < 0)
                {
                    currentPageIndex = 0;
                }
                else
                {
                    curPage.TransitionTo(defaultSegue, pages[currentPageIndex]);
                }

                HandleCurrentPageChanged();
            }
        }


        public void TransitionToNextPage()
        {
            StartCoroutine(TransitionToNextPageAsync());
        }

        public void TransitionToPreviousPage()
        {
            StartCoroutine(TransitionToPreviousPageAsync());
        }

        /// <summary>
        /// Gets the currently focused child page.
        /// </summary>
        /// <value>The current page.</value>
        public ViewModel CurrentPage
        {
            get
            {
                ViewModel page = null;

                if (currentPageIndex >= 0 && currentPageIndex < pages.Length)
                {
                    page = pages[currentPageIndex];
                }

                return page;
            }
        }

        public bool CanNavigateToNextPage
        {
            get
            {
                // Defaults to true, so a page that does not implement IPage never blocks moving
                // on.
                bool isAllowed = true;

                IPage page = CurrentPage as IPage;
                if (page != null)
                {
                    isAllowed = page.CanNavigateToNextPage;
                }

                return isAllowed;
            }
        }

        public bool CanNavigateToPreviousPage
        {
            get
            {
                bool isAllowed = true;

                IPage page = CurrentPage as IPage;
                if (page != null)
                {
                    isAllowed = page.CanNavigateToPreviousPage;
                }

                return isAllowed;
            }
        }

        public bool IsAtEnd
        {
            get
            {
                // With an empty pages array this compares 0 against -1, so IsAtEnd is false while
                // IsAtStart is true.
                return currentPageIndex == pages.Length - 1;
            }
        }

        public bool IsAtStart
        {
            get
            {
                return currentPageIndex == 0;
            }
        }

        /// <summary>
        /// Linear search by reference. It returns -1 when the view is not one of the pages, and
        /// TransitionToPage then logs a warning.
        /// </summary>
        private int FindPageIndex(ViewModel page)
        {
            int index = -1;

            for (int i = 0; i < pages.Length; i++)
            {
                if (pages[i] == page)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// <summary>
        /// Re-raises all four navigation values after any index change, each read fresh from its
        /// getter.
        /// </summary>
        private void HandleCurrentPageChanged()
        {
            RaisePropertyChanged("CanNavigateToNextPage", CanNavigateToNextPage);
            RaisePropertyChanged("CanNavigateToPreviousPage", CanNavigateToPreviousPage);
            RaisePropertyChanged("IsAtEnd", IsAtEnd);
            RaisePropertyChanged("IsAtStart", IsAtStart);
        }

        /// <summary>
        /// Forwards only the two navigation flags and re-reads them through this object's getters,
        /// which consult CurrentPage. A change on a page that is not current therefore re-raises
        /// the current page's values. Other property names are ignored.
        /// </summary>
        private void OnCurrentPagePropertyChanged(string name, object newVal)
        {
            if (name == "CanNavigateToNextPage")
            {
                RaisePropertyChanged("CanNavigateToNextPage", CanNavigateToNextPage);
            }
            else if (name == "CanNavigateToPreviousPage")
            {
                RaisePropertyChanged("CanNavigateToPreviousPage", CanNavigateToPreviousPage);
            }
        }
    }
}
