/*
 * Size-bounded cache that keeps items in a linked list, ordered from least to most recently set or
 * read, with a dictionary mapping each key to its node. Each new item starts with a reference
 * count of 1 and becomes evictable only after Release brings it to zero. Because of this, Set can
 * leave the used size above the limit while items are still held. OnEvict receives each removed
 * value.
 */
using System;
using System.Collections.Generic;
namespace Dice.Client
{
    public class RefCountedLRUCache<T, U> where U : class
    {
        int _maxSize;
        int _usedSize;
        Dictionary<T, LinkedListNode<LRUCacheItem>> _nodesByKey = new Dictionary<T, LinkedListNode<LRUCacheItem>>();
        LinkedList<LRUCacheItem> _items = new LinkedList<LRUCacheItem>();

        public RefCountedLRUCache(int maxSize)
        {
            _maxSize = maxSize;
        }

        public Action<U> OnEvict { get; set; }

        /// <summary>
        /// Re-setting a key reuses its node: the old size is subtracted, the node moves to the most
        /// recent end, and its reference count is left unchanged.
        /// </summary>
        public void Set(T key, U val, int size)
        {
            LinkedListNode<LRUCacheItem> node = null;
            if (_nodesByKey.TryGetValue(key, out node))
            {
                // Remove this entry so it can be added again properly
                _usedSize -= node.Value.Size;
                _items.Remove(node);
                node.Value.Data = val;
                node.Value.Size = size;
            }
            else
            {
                node = new LinkedListNode<LRUCacheItem>(new LRUCacheItem(key, val, size));
            }
            _items.AddLast(node);
            _nodesByKey[key] = node;
            _usedSize += size;

            if (_usedSize > _maxSize)
            {
                Evict();
            }
        }

        /// <summary>
        /// Reading moves the item to the most recent end but does not add a reference.
        /// </summary>
        public U Get(T key)
        {
            U outVal = null;
            LinkedListNode<LRUCacheItem> node = null;

            if (_nodesByKey.TryGetValue(key, out node))
            {
                outVal = node.Value.Data;

                // Move to end of list
                _items.Remove(node);
                _items.AddLast(node);
            }
            return outVal;
        }

        public void Release(T key)
        {
            LinkedListNode<LRUCacheItem> node = null;
            if (_nodesByKey.TryGetValue(key, out node))
            {
                node.Value.Release();
            }
        }

        public int Count
        {
            get { return _nodesByKey.Count; }
        }

        /// <summary>
        /// Passes every value to OnEvict, held or not, then empties the list, the map and the size.
        /// </summary>
        public void Clear()
        {
            if (OnEvict != null)
            {
                var curNode = _items.First;
                while (curNode != null)
                {
                    OnEvict(curNode.Value.Data);
                    curNode = curNode.Next;
                }
            }
            _nodesByKey.Clear();
            _items.Clear();
            _usedSize = 0;
        }

        void Evict()
        {
            // Remove from start of list
            var curNode = _items.First;
            // Example with a limit of 100: A is 60 and released, B is 50 and held. Setting B
            // brings the total to 110, so A is removed and the total drops to 50. Had A not been
            // released, both items are skipped and the total stays at 110.
            while (_usedSize > _maxSize && curNode != null)
            {
                var node = curNode;
                curNode = curNode.Next;
                if (node.Value.RefCount <= 0)
                {
                    _items.Remove(node);
                    _nodesByKey.Remove(node.Value.Key);
                    _usedSize -= node.Value.Size;
                    if (OnEvict != null)
                    {
                        OnEvict(node.Value.Data);
                    }
                }
            }
        }

        internal class LRUCacheItem
        {
            internal LRUCacheItem(T key, U data, int size)
            {
                Key = key;
                Data = data;
                Size = size;
            }

            internal T Key { get; set; }
            internal U Data { get; set; }
            internal int Size { get; set; }
            int _refCount = 1;
            internal int RefCount { get { return _refCount; } }
            internal void Release() { _refCount--; }
        }
    }
}
