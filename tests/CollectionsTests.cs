/*
 * Tests for RedBlackTree, OrderedDictionary, ReadOnlyDictionary and Core.UnixtimeToLocaltime,
 * mostly through their public members. One test reads the tree's private _root by reflection so
 * that it can remove whichever key balancing placed at the root. The OrderedDictionary tests
 * follow two orders at once: Keys and Values in insertion order, and KeyOrderedKeys sorted by key.
 * Enumerator tests pin down when a change during enumeration throws and when it passes quietly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using NicoNico;
using NicoNico.Collections;
using NicoNico.Exceptions;
using Xunit;

namespace Tests
{
    public class CollectionsTests
    {
        [Fact]
        public void RedBlackTreeKeepsKeyOrderThroughAddsAndRemoves()
        {
            var tree = new RedBlackTree<int, string>();
            // The keys go in out of order, so getting 1 to 15 back from Keys shows that
            // enumeration is sorted by key rather than by insertion.
            int[] keys = { 8, 3, 12, 1, 5, 10, 14, 2, 4, 6, 9, 11, 13, 15, 7 };
            foreach (int key in keys) tree.Add(key, "v" + key);
            Assert.Equal(Enumerable.Range(1, 15), tree.Keys);

            // The root key depends on how balancing went, so it is read from the private field
            // rather than assumed; removing it covers deleting the root.
            var root = typeof(RedBlackTree<int, string>).GetField("_root", BindingFlags.NonPublic | BindingFlags.Instance);
            // The cast requires the root node to implement IKeyValuePair<int, string>.
            int rootKey = ((IKeyValuePair<int, string>)root.GetValue(tree)).Key;
            Assert.True(tree.Remove(rootKey));
            Assert.True(tree.Remove(4));
            Assert.True(tree.Remove(12));
            // Removing a key that is absent returns false instead of throwing.
            Assert.False(tree.Remove(99));
            // Three of the fifteen keys are gone, and the rest must still come out in ascending
            // order.
            Assert.Equal(Enumerable.Range(1, 15).Where(k => k != rootKey && k != 4 && k != 12), tree.Keys);
            // Each value must stay paired with its key after the removals, so Values lines up with
            // "v" plus each remaining key.
            Assert.Equal(tree.Keys.Select(k => "v" + k), tree.Values);
            // 15 added minus 3 removed leaves 12.
            Assert.Equal(12, tree.Count);

            // ToList takes a snapshot first, because removing while enumerating the live Keys
            // would make the enumerator throw (see EnumeratorsThrowAfterAChange).
            foreach (int key in tree.Keys.ToList()) tree.Remove(key);
            Assert.Empty(tree);
        }

        [Fact]
        public void RedBlackTreeLookupsAndDuplicateKey()
        {
            // The collection initializer calls Add for each pair.
            var tree = new RedBlackTree<string, int> { { "b", 2 }, { "a", 1 } };
            // A duplicate key throws KeyConflictException and leaves the tree unchanged, so Count
            // stays 2.
            Assert.Throws<KeyConflictException>(() => tree.Add("a", 3));
            Assert.Equal(2, tree.Count);

            Assert.Equal(2, tree.Find("b").Value);
            // Find returns null for a missing key, while the indexer throws KeyNotFoundException
            // for the same key.
            Assert.Null(tree.Find("c"));
            int value;
            Assert.True(tree.TryGetValue("a", out value));
            Assert.Equal(1, value);
            Assert.False(tree.TryGetValue("c", out value));
            Assert.Throws<KeyNotFoundException>(() => tree["c"]);
            Assert.True(tree.ContainsValue(2));
            Assert.False(tree.ContainsValue(3));
            Assert.Contains(2, tree.Values);
        }

        [Fact]
        public void RemovingAnInnerKeyLeavesTheOtherEntriesAsTheyWere()
        {
            var dictionary = new OrderedDictionary<string, string>();
            // The values end up in insertion order d,b,f,a,c,e,g, and the keys in sorted order a
            // to g.
            foreach (string key in new[] { "d", "b", "f", "a", "c", "e", "g" }) dictionary.Add(key, "v" + key);
            // "d" is first in insertion order and in the middle of key order. Removing it must not
            // shift any value onto another key.
            Assert.True(dictionary.Remove("d"));
            // Assigning to an existing key replaces its value in place, so "new" takes c's slot
            // between va and ve.
            dictionary["c"] = "new";
            Assert.Equal(new[] { "vb", "vf", "va", "new", "ve", "vg" }, dictionary.Values);
            Assert.Equal(new[] { "a", "b", "c", "e", "f", "g" }, dictionary.KeyOrderedKeys);
        }

        [Fact]
        public void EnumeratorsThrowAfterAChange()
        {
            var tree = new RedBlackTree<int, int> { { 1, 1 }, { 2, 2 } };
            var entries = tree.GetEnumerator();
            var keys = tree.Keys.GetEnumerator();
            // The first MoveNext happens before the change and succeeds.
            Assert.True(entries.MoveNext());
            tree.Add(3, 3);
            // Adding invalidates enumerators taken earlier, both over the entries and over Keys.
            Assert.Throws<InvalidOperationException>(() => entries.MoveNext());
            Assert.Throws<InvalidOperationException>(() => keys.MoveNext());

            var dictionary = new OrderedDictionary<int, int> { { 1, 1 } };
            var ordered = dictionary.GetEnumerator();
            dictionary.Remove(1);
            // Removing from the OrderedDictionary also invalidates an enumerator, even one that
            // has not yet been moved.
            Assert.Throws<InvalidOperationException>(() => ordered.MoveNext());
        }

        [Fact]
        public void RemoveInsideForeachThenBreakEndsTheLoopQuietly()
        {
            var tree = new RedBlackTree<int, int> { { 1, 1 }, { 2, 2 }, { 3, 3 } };
            // Breaking straight after the removal means MoveNext is never called again, so nothing
            // throws. The loops remove key 1, then 2, then 3, since each value equals its key.
            foreach (var pair in tree) { tree.Remove(pair.Key); break; }
            foreach (int key in tree.Keys) { tree.Remove(key); break; }
            foreach (int value in tree.Values) { tree.Remove(value); break; }
            Assert.Empty(tree);

            var dictionary = new OrderedDictionary<int, int> { { 1, 1 }, { 2, 2 }, { 3, 3 } };
            foreach (var pair in dictionary) { dictionary.Remove(pair.Key); break; }
            foreach (int key in dictionary.Keys) { dictionary.Remove(key); break; }
            foreach (int value in dictionary.Values) { dictionary.Remove(value); break; }
            Assert.Empty(dictionary);
        }

        /// <summary>
        /// The keys are inserted as c,a,b, so insertion order, key order and value order (3,1,2)
        /// all differ.
        /// </summary>
        static OrderedDictionary<string, int> Sample()
        {
            var dictionary = new OrderedDictionary<string, int>();
            dictionary.Add("c", 3);
            dictionary.Add("a", 1);
            dictionary.Add("b", 2);
            return dictionary;
        }

        [Fact]
        public void OrderedDictionaryKeepsInsertionOrder()
        {
            var dictionary = Sample();
            // Insert puts "d" at insertion position 1 without affecting KeyOrderedKeys, where it
            // still sorts last.
            dictionary.Insert(1, "d", 4);
            Assert.Equal(new[] { "c", "d", "a", "b" }, dictionary.Keys);
            Assert.Equal(new[] { "a", "b", "c", "d" }, dictionary.KeyOrderedKeys);

            // Trace: removing "c" leaves d,a,b. RemoveAt(1) drops a, leaving d,b. The int indexer
            // [1] sets b's value to 20. "e" is new, so it is appended. "d" already exists, so it
            // is updated in place. Result: keys d,b,e and values 40,20,5.
            dictionary.Remove("c");
            dictionary.RemoveAt(1);
            dictionary[1] = 20;
            dictionary["e"] = 5;
            dictionary["d"] = 40;
            Assert.Equal(new[] { "d", "b", "e" }, dictionary.Keys);
            Assert.Equal(new[] { 40, 20, 5 }, dictionary.Values);
            Assert.Equal(20, dictionary["b"]);
            Assert.Throws<KeyConflictException>(() => dictionary.Add("b", 0));
        }

        [Fact]
        public void OrderedDictionarySortsByValueAndFindsValuesAndPairs()
        {
            var dictionary = Sample();
            // Sort orders entries by value ascending: values 1,2,3 put the keys in the order
            // a,b,c.
            dictionary.Sort();
            Assert.Equal(new[] { "a", "b", "c" }, dictionary.Keys);
            // Sort(true) reverses the order, giving values 3,2,1.
            dictionary.Sort(true);
            Assert.Equal(new[] { 3, 2, 1 }, dictionary.Values);

            Assert.True(dictionary.ContainsValue(2));
            Assert.False(dictionary.ContainsValue(5));
            Assert.Contains(1, dictionary.Values);
            // Through ICollection, Contains must match both key and value, so ("a",2) is not
            // found.
            ICollection<KeyValuePair<string, int>> pairs = dictionary;
            Assert.Contains(new KeyValuePair<string, int>("a", 1), pairs);
            Assert.DoesNotContain(new KeyValuePair<string, int>("a", 2), pairs);
        }

        [Fact]
        public void OrderedDictionaryIndexAndArraySizeErrors()
        {
            var dictionary = Sample();
            // Three entries have positions 0 to 2, so position 3 is out of range for the indexer.
            // Insert at 4 is beyond the end as well.
            Assert.Throws<ArgumentOutOfRangeException>(() => dictionary[3]);
            Assert.Throws<ArgumentOutOfRangeException>(() => dictionary.Insert(4, "x", 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => dictionary.RemoveAt(-1));

            ICollection<KeyValuePair<string, int>> pairs = dictionary;
            // Copying 3 entries into a 4-slot array from index 2 would need 5 slots, so it throws
            // and names the "array" parameter. From index 1 the entries fill slots 1 to 3 exactly,
            // and "c", first inserted, lands in copy[1].
            var exception = Assert.Throws<ArgumentSmallOfSizeException>(() => pairs.CopyTo(new KeyValuePair<string, int>[4], 2));
            Assert.Equal("array", exception.ParamName);
            var copy = new KeyValuePair<string, int>[4];
            pairs.CopyTo(copy, 1);
            Assert.Equal("c", copy[1].Key);
        }

        [Fact]
        public void OrderedDictionaryRoundTripsThroughXml()
        {
            // The XML round trip must keep insertion order and the values, not just the set of
            // keys.
            var serializer = new XmlSerializer(typeof(OrderedDictionary<string, int>));
            var writer = new StringWriter();
            serializer.Serialize(writer, Sample());

            var read = (OrderedDictionary<string, int>)serializer.Deserialize(new StringReader(writer.ToString()));
            Assert.Equal(new[] { "c", "a", "b" }, read.Keys);
            Assert.Equal(new[] { 3, 1, 2 }, read.Values);
        }

        [Fact]
        public void ReadOnlyDictionaryReadsThroughAndRefusesWrites()
        {
            var inner = new Dictionary<string, int> { { "a", 1 } };
            // The view wraps the inner dictionary without taking a snapshot, so a key added to
            // inner later is visible through it and counted.
            var view = new ReadOnlyDictionary<string, int>(inner);
            inner["b"] = 2;
            Assert.Equal(2, view["b"]);
            Assert.Equal(2, view.Count);
            Assert.True(view.ContainsKey("a"));

            IDictionary<string, int> generic = view;
            System.Collections.IDictionary plain = view;
            // Every mutator throws NotSupportedException, through the generic interfaces and the
            // non-generic IDictionary alike.
            Assert.Throws<NotSupportedException>(() => generic["a"] = 5);
            Assert.Throws<NotSupportedException>(() => generic.Add("c", 3));
            Assert.Throws<NotSupportedException>(() => generic.Remove("a"));
            Assert.Throws<NotSupportedException>(() => generic.Clear());
            Assert.Throws<NotSupportedException>(() => ((ICollection<KeyValuePair<string, int>>)view).Add(new KeyValuePair<string, int>("c", 3)));
            Assert.Throws<NotSupportedException>(() => plain.Add("c", 3));
            Assert.Throws<NotSupportedException>(() => plain.Remove("a"));
            // The refused writes left the inner dictionary untouched.
            Assert.Equal(1, inner["a"]);
        }

        [Fact]
        public void CoreConvertsUnixTimeToLocalTime()
        {
            // The expected value is built in UTC and converted with ToLocalTime, so the test holds
            // in any machine time zone.
            DateTime expected = new DateTime(2008, 1, 10, 21, 20, 0, DateTimeKind.Utc).ToLocalTime();
            Assert.Equal(expected, Core.UnixtimeToLocaltime(1200000000));
        }
    }
}
