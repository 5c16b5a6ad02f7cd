/*
 * Keeps one FIFO queue of values per key in a concurrent dictionary. The indexer and Enqueue
 * create a key's queue on first use, and Enqueue, Dequeue and RemoveKey each lock on that queue
 * object while changing it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace ZalvoLio.PubBusiness.Message
{
    internal class Multimap<K, V> : IEnumerable<KeyValuePair<K, Queue<V>>> where V : class
    {
        private readonly ConcurrentDictionary<K, Queue<V>> _items = new ConcurrentDictionary<K, Queue<V>>();

        public Queue<V> this[K key]
        {
            get
            {
                // TryAdd leaves an existing queue in place if another thread added the key first,
                // so both callers then read the same queue.
                if (!_items.ContainsKey(key)) _items.TryAdd(key, new Queue<V>());
                return _items[key];
            }
        }

        public ICollection<K> Keys { get { return _items.Keys; } }

        public ICollection<Queue<V>> Values { get { return _items.Values; } }

        public void Enqueue(K key, V value)
        {
            var queue = this[key];
            lock (queue)
            {
                queue.Enqueue(value);
            }
        }

        public V Dequeue(K key)
        {
            // A missing key yields null, while an existing but empty queue makes Queue.Dequeue
            // throw InvalidOperationException.
            if (!_items.ContainsKey(key)) return default(V);
            var result = default(V);
            lock (_items[key])
            {
                result = _items[key].Dequeue();
            }
            return result;
        }

        public void RemoveKey(K key)
        {
            Queue<V> queue;
            if (_items.TryRemove(key, out queue))
            {
                // The queue is cleared under its own lock, so code still holding the removed queue
                // sees it emptied.
                lock (queue)
                {
                    queue.Clear();
                }
                queue = null;
            }
        }

        public void Clear()
        {
            _items.Clear();
        }

        public bool ContainsKey(K key)
        {
            return _items.ContainsKey(key);
        }

        public bool ContainsValue(K key, V value)
        {
            return _items.ContainsKey(key) && _items[key].Contains(value);
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator<KeyValuePair<K, Queue<V>>> IEnumerable<KeyValuePair<K, Queue<V>>>.GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }
}
