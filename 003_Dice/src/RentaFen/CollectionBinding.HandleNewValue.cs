/*
 * Keeps one child GameObject under this transform for each non-null value of the bound collection,
 * and reuses children across calls through the shared items dictionary, which maps a value to its
 * GameObject. Each run first removes the children whose values are gone, then walks the new values
 * in order, reusing or creating children and setting their data and position. The
 * _isHandlingNewValue flag runs these passes one after another. isFirstBind and the comparer that
 * is looked up once persist between runs. obsoleteKeys and obsoleteItems are scratch lists that
 * are emptied before and after use.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RentaFen
{
    public partial class CollectionBinding
    {
        /// <summary>
        /// Brings the children in line with the collection: items no longer in it go (with a
        /// segue out when segueObsoleteItems), items still in it keep their GameObject and get the
        /// new data, new items get an instance of their prefab (with a segue in when
        /// segueNewItems), and the children follow the collection's order. Items are matched with
        /// the view model's "&lt;propertyName&gt;Comparer" property when it has one. Values are
        /// handled one at a time; a later value waits for the one in progress.
        /// </summary>
        protected virtual IEnumerator HandleNewValue(IEnumerable enumerable)
        {
            // Polls once per frame until the earlier run clears the flag. Coroutines resume on the
            // main thread one at a time, so the first waiter to resume sets the flag and any other
            // waiter keeps waiting.
            while (_isHandlingNewValue)
            {
                yield return null;
            }
            _isHandlingNewValue = true;

            // The comparer is looked up only on the first run. Existing entries are copied into a
            // new dictionary so that later lookups and removals match keys through it.
            if (!hasSoughtItemsComparer)
            {
                hasSoughtItemsComparer = true;
                itemsComparer = SeekItemsComparer();
                if (itemsComparer != null)
                {
                    items = new Dictionary<object, GameObject>(items, itemsComparer);
                }
            }

            // Nulls are dropped before indexing, so positions count only non-null values: for [a,
            // null, b], b gets index 1. The list is materialised because Contains scans it once
            // for every existing key.
            var values = enumerable.Cast<object>().Where(v => v != null).ToList();
            var comparer = itemsComparer ?? EqualityComparer<object>.Default;

            obsoleteKeys.Clear();
            obsoleteItems.Clear();
            // Keys are gathered first and removed in a second loop, because removing from items
            // while enumerating its Keys would throw.
            foreach (var key in items.Keys)
            {
                if (!values.Contains(key, comparer))
                {
                    obsoleteKeys.Add(key);
                    obsoleteItems.Add(items[key]);
                }
            }
            foreach (var key in obsoleteKeys)
            {
                items.Remove(key);
            }
            foreach (var obsolete in obsoleteItems)
            {
                RemoveItem(obsolete);
            }
            obsoleteKeys.Clear();
            obsoleteItems.Clear();

            // With segueNewItems and segueNewItemsOnlyAddedLater both true, the first bind adds
            // its children without a transition and later binds animate their additions.
            var segueNew = segueNewItems && !(segueNewItemsOnlyAddedLater && isFirstBind);
            var created = 0;
            for (var i = 0; i < values.Count; i++)
            {
                var value = values[i];
                GameObject item;
                if (items.TryGetValue(value, out item))
                {
                    // The equal item may be a new instance, so it replaces the old key and data.
                    items.Remove(value);
                    // Removing and then adding matters: the indexer alone keeps the old key object
                    // for an equal key.
                    items[value] = item;
                    SetItemData(item, value, i);
                }
                else
                {
                    var prefab = ItemPrefab(value);
                    if (prefab == null)
                    {
                        continue;
                    }
                    item = Instantiate(prefab);
                    item.transform.SetParent(transform, false);
                    // Places the new child just before the one that was last. With four children
                    // after parenting, the new child moves from index 3 to 2, and the previous
                    // last child stays at the end. A lone child has nothing to go before.
                    if (insertNewItemsBeforeEnd && transform.childCount > 1)
                    {
                        item.transform.SetSiblingIndex(transform.childCount - 2);
                    }
                    // Only children created here are hidden. An inactive child also skips the
                    // segue because of the activeSelf check below.
                    if (onlyFirstActive && i > 0)
                    {
                        item.SetActive(false);
                    }
                    items[value] = item;
                    SetItemData(item, value, i);

                    var itemViewModel = item.GetComponent<ViewModel>();
                    if (segueNew && itemViewModel != null && item.activeSelf)
                    {
                        itemViewModel.Transition();
                    }

                    created++;
                    // With a limit of 5, the run yields after the 5th, 10th and later creations. A
                    // limit of 0 or less creates everything in one frame. Reused children don't
                    // count toward it.
                    if (maxItemsToInstantiatePerFrame > 0 && created % maxItemsToInstantiatePerFrame == 0)
                    {
                        yield return null;
                    }
                }

                // Moving each child to its position i leaves the children in collection order once
                // the loop ends.
                if (!insertNewItemsBeforeEnd && item != null)
                {
                    item.transform.SetSiblingIndex(i);
                }
            }

            // Both flags are cleared only when a run reaches its end.
            isFirstBind = false;
            _isHandlingNewValue = false;
        }

        private IEqualityComparer<object> SeekItemsComparer()
        {
            if (viewModel == null || string.IsNullOrEmpty(propertyName))
            {
                return null;
            }
            // For propertyName "Players" this reads a public property named "PlayersComparer". A
            // missing property, or a value that is not an IEqualityComparer<object>, gives null,
            // and plain equality is used.
            var property = viewModel.GetType().GetProperty(propertyName + "Comparer");
            return property != null ? property.GetValue(viewModel, null) as IEqualityComparer<object> : null;
        }

        private void SetItemData(GameObject item, object value, int index)
        {
            if (setChildBindingTags)
            {
                foreach (var binding in item.GetComponentsInChildren<PropertyBinding>(true))
                {
                    // Only bindings that already carry a tag get the item's index.
                    if (binding.bindingTag != null)
                    {
                        binding.bindingTag = index;
                    }
                }
            }
            var itemViewModel = item.GetComponent<ViewModel>();
            if (itemViewModel != null)
            {
                itemViewModel.SetData(value);
            }
        }

        private void RemoveItem(GameObject item)
        {
            if (item == null)
            {
                return;
            }
            var itemViewModel = item.GetComponent<ViewModel>();
            // A child without a ViewModel, or one that is not active in the hierarchy, is
            // destroyed at once instead of fading out.
            if (segueObsoleteItems && itemViewModel != null && item.activeInHierarchy)
            {
                StartCoroutine(DestroyAfterTransition(itemViewModel));
                itemViewModel.TransitionOut();
            }
            else
            {
                Destroy(item);
            }
        }
    }
}
