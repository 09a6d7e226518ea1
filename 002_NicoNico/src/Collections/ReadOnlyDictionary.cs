/*
 * Wraps an existing dictionary so that callers can read it through both the generic and the
 * non-generic dictionary interfaces but cannot change it. Every read is forwarded to the wrapped
 * instance, which is held by reference, so later changes made through the original are visible
 * here. Every mutating member, including the indexer setters, goes to
 * ThrowHelper.NotSupportedException and is hidden from the editor. The non-generic members cast
 * the wrapped dictionary to IDictionary or ICollection, so they need it to implement those
 * interfaces as well.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;

using ExceptionArgument = NicoNico.ThrowHelper.ExceptionArgument;

namespace NicoNico.Collections
{
    [DebuggerDisplay("Count = {Count}")]
    public class ReadOnlyDictionary<TKey, TValue> :
        IDictionary<TKey, TValue>,
        IDictionary
    {
        private readonly IDictionary<TKey, TValue> _dictionary;

        /// <summary>
        /// A null dictionary is rejected at once, so every later member can use _dictionary without
        /// a check.
        /// </summary>
        public ReadOnlyDictionary(IDictionary<TKey, TValue> dictionary)
        {
            if (dictionary == null)
                ThrowHelper.ArgumentNullException(ExceptionArgument.dictionary);
            _dictionary = dictionary;
        }

        public TValue this[TKey key]
        {
            get { return _dictionary[key]; }
            [EditorBrowsable(EditorBrowsableState.Never)]
            set { ThrowHelper.NotSupportedException(); }
        }

        public int Count
        {
            get { return _dictionary.Count; }
        }

        public ICollection<TKey> Keys
        {
            // The wrapped dictionary's key collection is returned as is, not wrapped, so its own
            // rules decide whether it can be changed.
            get { return _dictionary.Keys; }
        }

        public ICollection<TValue> Values
        {
            get { return _dictionary.Values; }
        }

        public bool IsReadOnly
        {
            // Always true, whatever the wrapped dictionary reports.
            get { return true; }
        }

        public bool ContainsKey(TKey key)
        {
            return _dictionary.ContainsKey(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _dictionary.TryGetValue(key, out value);
        }

        /// <summary>
        /// Checks a non-generic key before the typed lookup. A null key fails as a null argument,
        /// and with TKey as string a key of 5 fails as the wrong type rather than reaching the
        /// lookup.
        /// </summary>
        private TKey ConvertToKeyType(object key)
        {
            if (key == null)
                ThrowHelper.ArgumentNullException(ExceptionArgument.key);
            if (!(key is TKey))
                ThrowHelper.ArgumentInvalidTypeException(ExceptionArgument.key);
            return (TKey)key;
        }

        private TValue ConvertToValueType(object value)
        {
            if (value == null)
            {
                if (typeof(ValueType).IsAssignableFrom(typeof(TValue)))
                    ThrowHelper.ArgumentInvalidTypeException(ExceptionArgument.value);
                return default(TValue);
            }
            if (!(value is TValue))
                ThrowHelper.ArgumentInvalidTypeException(ExceptionArgument.value);
            return (TValue)value;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        void IDictionary<TKey, TValue>.Add(TKey key, TValue value)
        {
            ThrowHelper.NotSupportedException();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        bool IDictionary<TKey, TValue>.Remove(TKey key)
        {
            ThrowHelper.NotSupportedException();
            // Reached only if ThrowHelper.NotSupportedException returns; the value exists for the
            // bool signature.
            return false;
        }

        object IDictionary.this[object key]
        {
            // A key that passes the type check but is absent still fails inside the wrapped
            // dictionary's indexer.
            get { return _dictionary[ConvertToKeyType(key)]; }
            [EditorBrowsable(EditorBrowsableState.Never)]
            set { ThrowHelper.NotSupportedException(); }
        }

        ICollection IDictionary.Keys
        {
            get { return (_dictionary as IDictionary).Keys; }
        }

        ICollection IDictionary.Values
        {
            get { return (_dictionary as IDictionary).Values; }
        }

        bool IDictionary.IsFixedSize
        {
            // Reported as fixed size because no member here adds or removes entries.
            get { return true; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        void IDictionary.Add(object key, object value)
        {
            ThrowHelper.NotSupportedException();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        void IDictionary.Remove(object key)
        {
            ThrowHelper.NotSupportedException();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        void IDictionary.Clear()
        {
            ThrowHelper.NotSupportedException();
        }

        /// <summary>
        /// Unlike the indexer, no type check runs here; the key goes straight to the wrapped
        /// IDictionary.Contains.
        /// </summary>
        bool IDictionary.Contains(object key)
        {
            return (_dictionary as IDictionary).Contains(key);
        }

        /// <summary>
        /// Returns the wrapped dictionary's own non-generic enumerator.
        /// </summary>
        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            return (_dictionary as IDictionary).GetEnumerator();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
        {
            ThrowHelper.NotSupportedException();
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            ThrowHelper.NotSupportedException();
            return false;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        void ICollection<KeyValuePair<TKey, TValue>>.Clear()
        {
            ThrowHelper.NotSupportedException();
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
        {
            // Matches the whole pair, key and value, under the wrapped dictionary's rules.
            return _dictionary.Contains(item);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int index)
        {
            // Copies into the caller's array starting at index; bounds checks come from the
            // wrapped dictionary.
            _dictionary.CopyTo(array, index);
        }

        bool ICollection.IsSynchronized
        {
            // Synchronization is that of the wrapped collection; this wrapper adds no locking.
            get { return (_dictionary as ICollection).IsSynchronized; }
        }

        object ICollection.SyncRoot
        {
            get { return (_dictionary as ICollection).SyncRoot; }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            (_dictionary as ICollection).CopyTo(array, index);
        }

        IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
        {
            // Both enumerators come from the wrapped dictionary, so changing it during enumeration
            // has the same effect it has there.
            return _dictionary.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _dictionary.GetEnumerator();
        }
    }
}
