/*
 * Declares the contracts for a dictionary that can also be indexed by position, together with its
 * key and value views and an enumerator that exposes entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace NicoNico.Collections
{
    public interface IDictionaryEnumerator<TKey, TValue> : IEnumerator<KeyValuePair<TKey, TValue>>
    {
        TKey Key { get; }
        TValue Value { get; }
        /// <summary>
        /// Entry exposes the current element as an IKeyValuePair, which also reports IsDeleted.
        /// </summary>
        IKeyValuePair<TKey, TValue> Entry { get; }
    }

    public interface IKeyValuePair<TKey, TValue>
    {
        TKey Key { get; }
        TValue Value { get; set; }
        bool IsDeleted { get; }
    }

    public interface IOrderedDictionary<TKey, TValue> : IDictionary<TKey, TValue>
    {
        TValue this[int index] { get; set; }

        int Count { get; }

        IKeyCollection<TKey> Keys { get; }
        IValueCollection<TValue> Values { get; }

        /// <summary>
        /// Besides the positional Keys and Values, the dictionary offers these key-ordered views
        /// and the comparer behind them.
        /// </summary>
        ICollection<TKey> KeyOrderedKeys { get; }
        ICollection<TValue> KeyOrderedValues { get; }
        IComparer<TKey> KeyComparer { get; }

        void Insert(int index, TKey key, TValue value);
        void RemoveAt(int index);

        /// <summary>
        /// Declared with new so that this interface's own enumerator signature takes the place of
        /// the inherited one.
        /// </summary>
        new IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator();

        bool ContainsValue(TValue value);
    }

    public interface IKeyCollection<TKey> : ICollection<TKey>, ICollection, IDisposable
    {
        TKey this[int index] { get; }
    }

    public interface IValueCollection<TValue> : ICollection<TValue>, ICollection, IDisposable
    {
        TValue this[int index] { get; set; }
    }
}
