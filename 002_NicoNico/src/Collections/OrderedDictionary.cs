/*
 * Keeps key/value pairs in two stores at once: a tree that answers lookups by key, and a list that
 * holds each pair at a position set by Add, Insert or the last Sort. Each add goes to the tree
 * first, and the entry the tree returns is then placed in the list. Removals take the pair out of
 * both stores. Key lookups and value searches go to the tree, while indexing, counting,
 * enumeration, copying and XML output go through the list. A version counter is bumped by each
 * add, insert, removal, clear and sort, which lets the enumerators notice when the dictionary
 * changed under them. The nested key and value collections are read-only live views over the same
 * list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml.Schema;

using ExceptionArgument = NicoNico.ThrowHelper.ExceptionArgument;

namespace NicoNico.Collections {
	/// <summary>
	/// キーセットの末部でキーと値のペアを保持するディクショナリを表します。
	/// </summary>
	/// <typeparam name="TKey">キーの型</typeparam>
	/// <typeparam name="TValue">値の型</typeparam>
	[System.Serializable()]
	[DebuggerDisplay("Count = {Count}")]
	public partial class OrderedDictionary<TKey, TValue> : IOrderedDictionary<TKey, TValue>, System.Collections.Generic.IDictionary<TKey, TValue>, IDisposable, ICloneable, IXmlSerializable
		where TKey : IComparable {
		// Fields
		// Constants

		private const int DefaultInitialCapacity = 0;

		// Private

		private RedBlackTree<TKey, TValue> _tree;
		/// <summary>
		/// Entries in positional order. Its Count is the dictionary's Count, and every index-based
		/// member, enumerator and CopyTo reads from it.
		/// </summary>
		private System.Collections.Generic.List<IKeyValuePair<TKey, TValue>> _list;
		/// <summary>
		/// Wraps the comparer given to the constructor. IndexOfKey uses it to match keys in the
		/// list, KeyComparer exposes it, and Clone passes its IComparer on. Dispose sets it to
		/// null, which is what Disposed tests.
		/// </summary>
		private KeyComparer<TKey> _keyComparer;
		/// <summary>
		/// Kept only so Clone and WriteXml can reproduce it. It is the list's starting capacity,
		/// not a limit on Count.
		/// </summary>
		private int _capacity;

		// 変更操作が行われた回数を格納します。
		private int _version;

		/// <summary>
		/// Created on the first read of Keys and then reused for later reads.
		/// </summary>
		private KeyCollection _keys = null;
		/// <summary>
		/// Created on the first read of Values and then reused for later reads.
		/// </summary>
		private ValueCollection _values = null;

		// Constructors

		public OrderedDictionary()
			: this(DefaultInitialCapacity, Comparer<TKey>.Default) { }

		/// <summary>
		/// The shorter constructors fall back to a starting capacity of zero or to
		/// Comparer&lt;TKey&gt;.Default.
		/// </summary>
		public OrderedDictionary(int capacity)
			: this(capacity, Comparer<TKey>.Default) { }

		public OrderedDictionary(System.Collections.Generic.IComparer<TKey> comparer)
			: this(DefaultInitialCapacity, comparer) { }

		/// <summary>
		/// A negative capacity is rejected before any storage is created. Zero is accepted and lets
		/// the list grow on demand.
		/// </summary>
		public OrderedDictionary(int capacity, System.Collections.Generic.IComparer<TKey> comparer) {
			// 初期容量は指定 ///////

			if (capacity < 0) {
				ThrowHelper.ArgumentOutOfRangeException(ExceptionArgument.capacity);
			}

			// The same comparer is given to the tree here and, wrapped, to _keyComparer below.
			_tree = new RedBlackTree<TKey, TValue>(comparer);
			_list = new System.Collections.Generic.List<IKeyValuePair<TKey, TValue>>(capacity);

			_keys = null;
			_values = null;

			_keyComparer = new KeyComparer<TKey>(comparer);
			_capacity = capacity;

			_version = 0;
		}

		// Methods

		// 公開メソッド

		/// <summary>
		/// コレクションに関連付けられている全てのリソースを解放します。
		/// </summary>
		public virtual void Dispose() {
			// GC によるリソースの自動解放を禁止する
			_tree = null;
			// Nulls the stores and cached views. Disposed turns true because _keyComparer is among
			// the cleared fields.
			_list = null;
			_keys = null;
			_values = null;
			_keyComparer = null;

			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// インスタンスが削除された状態を示す値を取得します。
		/// </summary>
		[Browsable(false)]
		protected bool Disposed {
			get {
				//リソースが解放されているかどうか
				return _keyComparer == null;
			}
		}

		/// <summary>
		/// 指定したインデックスに位置する要素の値を取得、設定します。
		/// </summary>
		/// <param name="index">要素の 0 から始まるインデックス</param>
		public TValue this[int index] {
			// Valid indexes run from 0 to Count-1; with three entries, index 3 throws. The
			// position follows the list, not the key order.
			get {
				// インデックスが配列の範囲外か
				if (index >= Count || index < 0) {
					ThrowHelper.ArgumentOutOfRangeException(ExceptionArgument.index);
				}
				return _list[index].Value;
			}
			set {
				// インデックスが配列の範囲外か
				if (index >= Count || index < 0) {
					ThrowHelper.ArgumentOutOfRangeException(ExceptionArgument.index);
				}
				// Replaces the value on the stored entry without changing _version, so open
				// enumerators keep working.
				_list[index].Value = value;
			}
		}

		/// <summary>
		/// 指定したキーに位置する要素の値を取得、設定します。
		/// </summary>
		/// <param name="key">値を取得、設定するキー</param>
		/// <exception cref="System.ArgumentNullException"> key が null です。</exception>
		/// <exception cref="System.Collections.Generic.KeyNotFoundException">
		/// 要素を取得したときにプロパティが存在せず、コレクションに key が含まれていません。
		/// </exception>
		/// <remarks>
		/// <para>このプロパティは、指定したキーに関連付けられた単一の要素の値を取得、
		/// 設定します。取得時、key がコレクションに含まれていない場合は例外が発生します。
		/// 設定時も key がコレクションに含まれていない場合は、新しいキーと値のペアが作成します。</para>
		/// </remarks>
		public TValue this[TKey key] {
			// Reads go through the tree, not the list.
			get { return _tree[key]; }
			set {
				// A missing key is appended through Add, which bumps _version. An existing key
				// only has its entry's value replaced, keeping both its list position and
				// _version.
				IKeyValuePair<TKey, TValue> entry = _tree.Find(key);
				if (entry == null)
					Add(key, value);
				else
					entry.Value = value;
			}
		}

		/// <summary>
		/// キーと値のペアの数を取得します。
		/// </summary>
		public int Count {
			get { return _list.Count; }
		}

		/// <summary>
		/// 要素のキーを格納しているキーのコレクションを取得します。
		/// </summary>
		public IKeyCollection<TKey> Keys {
			get {
				// The view is cached, so every read of Keys returns the same object, which reads
				// the list live.
				if (_keys == null) {
					_keys = new KeyCollection(this);
				}
				return _keys;
			}
		}

		/// <summary>
		/// 要素の値を格納している値のコレクションを取得します。
		/// </summary>
		public IValueCollection<TValue> Values {
			get {
				if (_values == null) {
					_values = new ValueCollection(this);
				}
				return _values;
			}
		}

		/// <summary>
		/// 順序付けされたキーを格納しているキーのコレクションを取得します。
		/// </summary>
		public System.Collections.Generic.ICollection<TKey> KeyOrderedKeys {
			// Built from the tree rather than the positional list, so it does not follow Add or
			// Insert order.
			get { return _tree.Keys; }
		}

		/// <summary>
		/// キーの順序に従って値を格納しているコレクションを取得します。
		/// </summary>
		public System.Collections.Generic.ICollection<TValue> KeyOrderedValues {
			get { return _tree.Values; }
		}

		/// <summary>
		/// キーの比較に使用する System.Collections.Generic.IComparer ジェネリック インターフェイスを取得します。
		/// </summary>
		public System.Collections.Generic.IComparer<TKey> KeyComparer {
			// Returns the wrapper, so callers compare keys exactly as IndexOfKey does.
			get { return _keyComparer; }
		}

		/// <summary>
		/// OrderedDictionary&lt;TKey, TValue&gt; が読み取り専用かどうかを示す値を取得します。
		/// </summary>
		public bool IsReadOnly {
			get { return false; }
		}

		/// <summary>
		/// 指定したキーおよび値を OrderedDictionary&lt;TKey, TValue&gt; に追加します。
		/// </summary>
		/// <param name="key">追加する要素のキー</param>
		/// <param name="value">追加する要素の値。値に null 参照 (Visual Basic では Nothing) を指定できます。参照型</param>
		/// <returns>追加したキーと値のペアのインデックス</returns>
		/// <exception cref="System.ArgumentNullException">key が null です。</exception>
		/// <exception cref="System.ArgumentException">指定したキーの要素が OrderedDictionary&lt;TKey, TValue&gt; に既に存在しています。</exception>
		public int Add(TKey key, TValue value) {
			// The version is bumped before the tree call, so it changes even if the tree rejects
			// the key.
			_version++;
			// The tree is updated first; if it throws, the list add below is never reached and the
			// list keeps matching the tree.
			IKeyValuePair<TKey, TValue> entry = _tree.Add(key, value);
			_list.Add(entry);
			// The new pair is always last, so its index is Count-1; adding to a dictionary of two
			// entries returns 2.
			return _list.Count - 1;
		}

		/// <summary>
		/// コレクション内の指定した位置に、指定したキーと値を持つ要素を追加します。
		/// </summary>
		/// <param name="index">挿入する位置の、0 から始まるインデックス。</param>
		/// <param name="key">追加する要素のキー。</param>
		/// <param name="value">ディクショナリに挿入する値。</param>
		/// <exception cref="System.ArgumentNullException">key が null です。</exception>
		/// <exception cref="System.ArgumentException">指定したキーの要素が OrderedDictionary&lt;TKey, TValue&gt; に既に存在しています。</exception>
		/// <exception cref="System.ArgumentOutOfRangeException">index はコレクションの範囲外です。</exception>
		public void Insert(int index, TKey key, TValue value) {
			// インデックスが配列の範囲外か
			if (index > Count || index < 0) {
				// Unlike the indexer, index may equal Count, which appends. With three entries,
				// valid positions are 0 to 3.
				ThrowHelper.ArgumentOutOfRangeException(ExceptionArgument.index);
			}
			_version++;
			IKeyValuePair<TKey, TValue> entry = _tree.Add(key, value);
			// Entries at index and after shift up by one, so positions read before the insert no
			// longer point at the same pairs.
			_list.Insert(index, entry);
		}

		/// <summary>
		/// 指定したキーを持つ要素をコレクションから削除します。
		/// </summary>
		/// <param name="key">削除する要素のキー</param>
		/// <returns>削除する要素がコレクションに見つかった場合は true。それ以外の場合は、false。</returns>
		/// <exception cref="System.ArgumentNullException">key が null です。</exception>
		public bool Remove(TKey key) {
			// Finds the list position with a linear scan before anything changes. An absent key
			// returns false and leaves _version untouched; a null key throws inside IndexOfKey.
			int index = IndexOfKey(key);
			if (index >= 0) {
				_version++;
				// The pair is removed from both stores so the tree and the list keep the same
				// keys.
				_tree.Remove(key);
				_list.RemoveAt(index);
				return true;
			}
			return false;
		}

		/// <summary>
		/// コレクション内の指定したインデックス位置にある要素を削除します。
		/// </summary>
		/// <param name="index">削除する要素の位置の、0 から始まるインデックス</param>
		/// <exception cref="System.ArgumentOutOfRangeException">
		/// index は、0 以上で、項目数を下回る数である必要があります。
		/// </exception>
		public void RemoveAt(int index) {
			// インデックスが配列の範囲外か
			if (index >= Count || index < 0) {
				ThrowHelper.ArgumentOutOfRangeException(ExceptionArgument.index);
			}
			_version++;
			// The key is read from the list entry first so the matching tree entry can be removed
			// by key.
			var key = _list[index].Key;
			_tree.Remove(key);
			_list.RemoveAt(index);
		}

		/// <summary>
		/// すべての要素をコレクションから削除します。
		/// </summary>
		public void Clear() {
			// Clearing bumps _version, so any enumerator that is still open throws on its next
			// MoveNext.
			_version++;
			_tree.Clear();
			_list.Clear();
		}

		/// <summary>
		/// OrderedDictionary&lt;TKey, TValue&gt; にキーが含まれているかどうかを判断します。
		/// </summary>
		/// <param name="key">検索するキー</param>
		/// <returns>key が OrderedDictionary&lt;TKey, TValue&gt; に含まれている場合は true。それ以外の場合は、false。</returns>
		public bool ContainsKey(TKey key) {
			// Answered by the tree, so the list is not scanned.
			return _tree.ContainsKey(key);
		}

		/// <summary>
		/// OrderedDictionary&lt;TKey, TValue&gt; に値が含まれているかどうかを判断します。
		/// </summary>
		/// <param name="value">検索する値</param>
		/// <returns>value が OrderedDictionary&lt;TKey, TValue&gt; に含まれている場合は true。それ以外の場合は、false。</returns>
		public bool ContainsValue(TValue value) {
			// Answered by the tree; the list is not scanned.
			return _tree.ContainsValue(value);
		}

		/// <summary>
		/// 挿入順序で要素を反復処理する列挙子を返します。
		/// </summary>
		/// <returns>コレクションの列挙子</returns>
		public System.Collections.Generic.IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() {
			// Always asks for the KeyValuePair form, so even the non-generic Current yields a
			// KeyValuePair.
			return new Enumerator(this, Enumerator.EnumeratorRetType.KeyValuePair);
		}

		/// <summary>
		/// 指定したキーと関連付けられている値を取得を試みます。
		/// </summary>
		/// <param name="key">値を取得するキー</param>
		/// <param name="value">このメソッドから制御が戻るときに、指定したキーが OrderedDictionary&lt;TKey, TValue&gt; に含まれていた場合は、指定したキーが存在する要素の値。それ以外の場合は、値の型の既定値。</param>
		/// <returns>指定したキーを持つ要素が含まれている場合は true。それ以外の場合は false。</returns>
		public bool TryGetValue(TKey key, out TValue value) {
			return _tree.TryGetValue(key, out value);
		}

		/// <summary>
		/// 値に対して要素を並べ替えます。
		/// </summary>
		/// <exception cref="System.ArgumentException">値の型が並べ替えをサポートしていません。</exception>
		public void Sort() {
			// Reorders only the list; lookup by key through the tree is unaffected. Each value is
			// cast to IComparable<TValue> and compared with the other value.
			_version++;
			_list.Sort(
				delegate(IKeyValuePair<TKey, TValue> x, IKeyValuePair<TKey, TValue> y) {
					return (x.Value as IComparable<TValue>).CompareTo(y.Value);
				}
			);
		}

		/// <summary>
		/// 順序を反転させて値に対して要素を並べ替えます。
		/// </summary>
		/// <param name="descending">逆順に並べ替える場合は true、それ以外の場合は false。</param>
		/// <exception cref="System.ArgumentException">値の型が並べ替えをサポートしていません。</exception>
		public void Sort(bool descending) {
			_version++;
			// The factor flips the comparison's sign. A CompareTo result of 1 becomes -1 when
			// descending is true, which puts larger values first.
			int order = descending ? -1 : 1;
			_list.Sort(
				delegate(IKeyValuePair<TKey, TValue> x, IKeyValuePair<TKey, TValue> y) {
					return (x.Value as IComparable<TValue>).CompareTo(y.Value) * order;
				}
			);
		}
		/// <summary>
		/// 要素を、指定された System.Comparison&lt;T&gt; を使用して並べ替えます。
		/// </summary>
		/// <param name="comparison">要素を比較する System.Comparison&lt;T&gt;。</param>
		public void Sort(Comparison<IKeyValuePair<TKey, TValue>> comparison) {
			_version++;
			// Sorts only the list, so index positions change while key lookups stay the same.
			_list.Sort(comparison);
		}
		/// <summary>
		/// 規定の比較子を用いて、コレクション内のすべての要素を並べ変えます。
		/// </summary>
		/// <param name="comparer">要素を比較するときに使う IComparer&lt;T&gt; 実装</param>
		/// <remarks>
		/// comparer が null の場合は、System.Collections.Generic.Comparer&lt;T&gt;.Default が使われます。
		/// </remarks>
		/// <exception cref="System.ArgumentException">
		/// 既定の比較子である Comparer&lt;T&gt;.Default が要素の型 T に対して IComparable&lt;T&gt; ジェネリック インターフェイスも
		/// IComparable インターフェイスも実装しません。
		/// </exception>
		public void Sort(System.Collections.Generic.IComparer<IKeyValuePair<TKey, TValue>> comparer) {
			_version++;
			// A null comparer makes List<T>.Sort use Comparer<T>.Default for the entry type.
			_list.Sort(comparer);
		}

		/// <summary>
		/// 指定したキーコレクションが持つ要素の範囲を並べ替えます。
		/// </summary>
		/// <param name="index">ソートを開始する位置</param>
		/// <param name="count">要素数</param>
		/// <param name="comparer">要素を比較するときに使う IComparer&lt;T&gt; 実装</param>
		/// <exception cref="System.ArgumentException">
		/// comparer が null の場合は、System.Collections.Generic.Comparer&lt;T&gt;.Default が使われます。
		/// 既定の比較子である Comparer&lt;T&gt;.Default が要素の型 T に対して IComparable&lt;T&gt; ジェネリック インターフェイスも
		/// IComparable インターフェイスも実装しません。
		/// </exception>
		public void Sort(int index, int count, System.Collections.Generic.IComparer<IKeyValuePair<TKey, TValue>> comparer) {
			_version++;
			// Sorts only the slice of count entries starting at index; List<T>.Sort checks that
			// this range fits.
			_list.Sort(index, count, comparer);
		}

		/// <summary>
		/// ディクショナリのコンテンツと完全に等しい、新しいディクショナリを返します。
		/// </summary>
		/// <returns>新しいディクショナリ</returns>
		public OrderedDictionary<TKey, TValue> Clone() {
			// Builds the copy by re-adding each pair in list order, so it keeps the current
			// positions but has its own tree and list.
			OrderedDictionary<TKey, TValue> dic = new OrderedDictionary<TKey, TValue>(_capacity, _keyComparer.IComparer);
			foreach (IKeyValuePair<TKey, TValue> item in _list) {
				dic.Add(item.Key, item.Value);
			}
			return dic;
		}

		// 非公開メソッド

		private int IndexOfKey(TKey key) {
			// The null check comes first, so both Remove overloads reject a null key even when the
			// dictionary is empty.
			if (key == null) {
				ThrowHelper.ArgumentNullException(ExceptionArgument.key);
			}
			int index = -1;
			for (int i = 0; i < _list.Count; i++) {
				IKeyValuePair<TKey, TValue> entry = _list[i];
				// Keys are matched with the wrapped comparer, where 0 means equal. The first match
				// wins, and -1 means the key was not found.
				if (_keyComparer.Compare(entry.Key, key) == 0) {
					index = i;
					break;
				}
			}
			return index;
		}

		/// <summary>
		/// Writes new KeyValuePair copies in list order, starting at index. The checks run first,
		/// so nothing is written into an array that is unsuitable.
		/// </summary>
		private void CopyTo(KeyValuePair<TKey, TValue>[] array, int index) {
			CopyToArrayCheck(array, index);
			int length = _list.Count;
			for (int i = 0; i < length; i++) {
				array[index++] = new KeyValuePair<TKey, TValue>(_list[i].Key, _list[i].Value);
			}
		}

		private void CopyToArrayCheck(System.Array array, int index) {
			if (array == null) {
				ThrowHelper.ArgumentNullException(ExceptionArgument.array);
			}
			// Only one-dimensional arrays are accepted.
			if (array.Rank != 1) {
				ThrowHelper.ArgumentInvalidTypeException(ExceptionArgument.array);
			}
			// index may equal the array length, which passes the size check below only when the
			// dictionary is empty.
			if (index < 0 || index > array.GetLowerBound(0) + array.Length) {
				ThrowHelper.ArgumentOutOfRangeException(ExceptionArgument.index);
			}
			// Needs room for every entry. With an array of length 5 and index 3, only 2 slots
			// remain, so three entries throw.
			if (array.Length - index < _list.Count) {
				ThrowHelper.ArgumentSmallOfSizeException(ExceptionArgument.array);
			}
		}

		// 明示的インターフェイス メンバー実装

		#region ICloneable メンバ
		object System.ICloneable.Clone() {
			return Clone();
		}
		#endregion

		#region IXmlSerializable メンバー
		System.Xml.Schema.XmlSchema System.Xml.Serialization.IXmlSerializable.GetSchema() {
			// Returning null is the usual answer for IXmlSerializable, which does not require a
			// schema.
			return null;
		}

		/// <summary>
		/// An empty wrapper element reads nothing. Otherwise the children are expected in the order
		/// WriteXml writes them: Capacity, then KeyComparer, then zero or more Item elements, each
		/// holding Key followed by Value.
		/// </summary>
		void System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader reader) {
			if (!reader.IsEmptyElement) {
				System.Xml.Serialization.XmlSerializer keySerializer = new System.Xml.Serialization.XmlSerializer(typeof(TKey));
				System.Xml.Serialization.XmlSerializer valueSerializer = new System.Xml.Serialization.XmlSerializer(typeof(TValue));

				// Steps past the wrapper start tag onto its first child.
				reader.Read();

				// 容量 //////////

				reader.ReadStartElement("Capacity");
				// Only the field is set; the existing list is not re-created with this capacity.
				_capacity = (int)(new System.Xml.Serialization.XmlSerializer(typeof(int))).Deserialize(reader);
				reader.ReadEndElement(); // </Capacity>

				reader.MoveToContent();

				// キーの比較子 //////////

				reader.ReadStartElement("KeyComparer");
				// The as cast yields null if the deserialized object is not a KeyComparer<TKey>.
				_keyComparer = (new System.Xml.Serialization.XmlSerializer(typeof(KeyComparer<TKey>))).Deserialize(reader) as KeyComparer<TKey>;
				reader.ReadEndElement(); // </KeyComparer>

				reader.MoveToContent();

				// Reads Item elements until the wrapper's end tag. MoveToContent after each item
				// skips whitespace, so this test sees either the next element or the end tag.
				while (reader.NodeType != System.Xml.XmlNodeType.EndElement) {
					reader.ReadStartElement("Item"); // <Item>

					reader.ReadStartElement("Key"); // <Key>
					TKey key = (TKey)keySerializer.Deserialize(reader);
					reader.ReadEndElement(); // </Key>

					reader.ReadStartElement("Value"); // <Value>
					TValue value = (TValue)valueSerializer.Deserialize(reader);
					reader.ReadEndElement(); // </Value>

					// Each pair goes through Add, so pairs are appended after any entries already
					// present, in document order.
					Add(key, value);

					reader.ReadEndElement(); // </Item>
					reader.MoveToContent();
				}
				// Consumes the wrapper's end tag so the reader is left after this element.
				reader.ReadEndElement();
			}
		}

		/// <summary>
		/// Writes only child elements. The caller writes the wrapper element, which ReadXml steps
		/// into and out of.
		/// </summary>
		void System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter writer) {
			System.Xml.Serialization.XmlSerializer keySerializer = new System.Xml.Serialization.XmlSerializer(typeof(TKey));
			System.Xml.Serialization.XmlSerializer valueSerializer = new System.Xml.Serialization.XmlSerializer(typeof(TValue));

			// 容量 ///////////

			writer.WriteStartElement("Capacity"); // <Capacity>
			(new System.Xml.Serialization.XmlSerializer(typeof(int))).Serialize(writer, _capacity);
			writer.WriteEndElement(); // </Capacity>

			// キーの比較子 ///////////

			writer.WriteStartElement("KeyComparer"); // <KeyComparer>
			(new System.Xml.Serialization.XmlSerializer(typeof(KeyComparer<TKey>))).Serialize(writer, _keyComparer);
			writer.WriteEndElement(); // </KeyComparer>

			// Items are written in list order, so reading them back through Add restores the same
			// positions.
			foreach (IKeyValuePair<TKey, TValue> pair in _list) {
				writer.WriteStartElement("Item"); // <Item>
				writer.WriteStartElement("Key"); // <Key>
				keySerializer.Serialize(writer, pair.Key);
				writer.WriteEndElement(); // </Key>
				writer.WriteStartElement("Value"); // <Value>
				valueSerializer.Serialize(writer, pair.Value);
				writer.WriteEndElement(); // </Value>
				writer.WriteEndElement(); // </Item>
			}
		}
		#endregion

		#region IDictionary<TKey,TValue> メンバ
		System.Collections.Generic.ICollection<TKey> System.Collections.Generic.IDictionary<TKey, TValue>.Keys {
			// Hands out the cached KeyCollection, whose mutating members throw
			// NotSupportedException.
			get { return Keys; }
		}

		System.Collections.Generic.ICollection<TValue> System.Collections.Generic.IDictionary<TKey, TValue>.Values {
			get { return Values; }
		}

		/// <summary>
		/// 指定したキーおよび値を OrderedDictionary&lt;TKey, TValue&gt; に追加します。
		/// </summary>
		/// <param name="key">追加する要素のキー</param>
		/// <param name="value">追加する要素の値。値に null 参照 (Visual Basic では Nothing) を指定できます。参照型</param>
		/// <exception cref="System.ArgumentNullException">key が null です。</exception>
		/// <exception cref="System.ArgumentException">指定したキーの要素が OrderedDictionary&lt;TKey, TValue&gt; に既に存在しています。</exception>
		void System.Collections.Generic.IDictionary<TKey, TValue>.Add(TKey key, TValue value) {
			Add(key, value);
		}
		#endregion

		#region ICollection<KeyValuePair<TKey,TValue>>メンバ

		void System.Collections.Generic.ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item) {
			Add(item.Key, item.Value);
		}

		bool System.Collections.Generic.ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item) {
			// Delegates to the tree's own pair test, so both the key and the value must match.
			return (_tree as System.Collections.Generic.ICollection<KeyValuePair<TKey, TValue>>).Contains(item);
		}

		bool System.Collections.Generic.ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item) {
			// Removes only when the tree reports the whole pair as present, then removes by key
			// from both stores. Otherwise it returns false without a change.
			return (this as System.Collections.Generic.ICollection<KeyValuePair<TKey, TValue>>).Contains(item) && Remove(item.Key);
		}

		void System.Collections.Generic.ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int index) {
			CopyToArrayCheck(array, index);
			int length = _list.Count;
			for (int i = 0; i < length; i++) {
				// Each slot receives a fresh KeyValuePair built from the list entry, in positional
				// order.
				array[index++] = new KeyValuePair<TKey, TValue>(_list[i].Key, _list[i].Value);
			}
		}
		#endregion

		#region IEnumurable メンバ
		System.Collections.Generic.IEnumerator<KeyValuePair<TKey, TValue>> System.Collections.Generic.IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator() {
			return GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
		#endregion

		// Classes

		/// <summary>
		/// キーセットの末部でキーと値のペアを保持する列挙子を表します。
		/// </summary>
		[System.Serializable()]
		[DebuggerDisplay("Current = {Current}")]
		private sealed class Enumerator : IDictionaryEnumerator<TKey, TValue>, System.Collections.Generic.IEnumerator<KeyValuePair<TKey, TValue>>, IDisposable {
			// Fields

			private OrderedDictionary<TKey, TValue> _dictionary;
			/// <summary>
			/// Captured at construction; MoveNext and the Current getters read this list directly.
			/// </summary>
			private System.Collections.Generic.List<IKeyValuePair<TKey, TValue>> _list;
			/// <summary>
			/// Null before the first MoveNext and after the end has been passed.
			/// </summary>
			private IKeyValuePair<TKey, TValue> _current;
			/// <summary>
			/// Always one past the position of _current: 0 before the first MoveNext, and Count+1
			/// once the end is passed.
			/// </summary>
			private int _index;
			/// <summary>
			/// Chooses the shape that the non-generic Current returns.
			/// </summary>
			private EnumeratorRetType _type;
			/// <summary>
			/// Snapshot of the dictionary's _version. MoveNext and Reset throw once the two differ.
			/// </summary>
			private int _version;

			// フィールドを初期化します。
			public Enumerator(OrderedDictionary<TKey, TValue> dictionary, EnumeratorRetType type) {
				_dictionary = dictionary;
				_list = dictionary._list;
				_type = type;
				_version = dictionary._version;
				// The versions are equal at this point, so this Reset cannot throw; it only sets
				// the starting state.
				Reset();
			}

			// Methods

			public void Dispose() {
				// Cleared without Reset, which throws once the dictionary has changed.
				_current = null;
				_index = 0;
				_list = null;
				System.GC.SuppressFinalize(this);
			}

			public KeyValuePair<TKey, TValue> Current {
				get {
					// Throws once MoveNext has returned false. With two entries, _index reaches 3
					// on the third call, and 3 > 2 trips the check.
					if (_index > _list.Count) {
						ThrowHelper.InvalidOperationException();
					}
					return new KeyValuePair<TKey, TValue>(_current.Key, _current.Value);
				}
			}

			public bool MoveNext() {
				// Checked before reading, so any add, insert, removal, clear or sort since
				// construction stops the enumeration.
				if (_version != _dictionary._version) {
					ThrowHelper.InvalidOperationException();
				}

				// Past the end there is no entry to read, so _current becomes null instead of
				// indexing out of range.
				_current = _index < _list.Count ? _list[_index] : null;
				_index++;
				// With two entries, successive calls return true, true, then false with _current
				// null.
				return _index <= _list.Count;
			}

			public void Reset() {
				if (_version != _dictionary._version) {
					ThrowHelper.InvalidOperationException();
				}

				_current = null;
				// Resetting moves back before the first entry, but only while the version still
				// matches.
				_index = 0;
			}

			/// <summary>
			/// The three shapes the non-generic Current can return for the same entry.
			/// </summary>
			public enum EnumeratorRetType {
				DictionaryEntry,
				KeyValuePair,
				IKeyValuePair
			}

			// 明示的インターフェイス メンバー実装

			#region IEnumerator メンバ
			object System.Collections.IEnumerator.Current {
				get {
					if (_index > _list.Count) {
						ThrowHelper.InvalidOperationException();
					}

					// DictionaryEntry and KeyValuePair are built fresh on each read, while
					// IKeyValuePair hands back the stored entry itself.
					switch (_type) {
						case EnumeratorRetType.DictionaryEntry:
							return new System.Collections.DictionaryEntry(_current.Key, _current.Value);
						case EnumeratorRetType.KeyValuePair:
							return new KeyValuePair<TKey, TValue>(_current.Key, _current.Value);
						case EnumeratorRetType.IKeyValuePair:
							return _current;
						default:
							return null;
					}
				}
			}
			#endregion

			bool System.Collections.IEnumerator.MoveNext() {
				return MoveNext();
			}


			void System.Collections.IEnumerator.Reset() {
				Reset();
			}

			/// <summary>
			/// Returns the stored entry rather than a copy.
			/// </summary>
			IKeyValuePair<TKey, TValue> IDictionaryEnumerator<TKey, TValue>.Entry {
				get {
					if (_index > _list.Count) {
						ThrowHelper.InvalidOperationException();
					}
					return _current;
				}
			}

			TKey IDictionaryEnumerator<TKey, TValue>.Key {
				get {
					if (_index > _list.Count) {
						ThrowHelper.InvalidOperationException();
					}
					return _current.Key;
				}
			}

			TValue IDictionaryEnumerator<TKey, TValue>.Value {
				get {
					if (_index > _list.Count) {
						ThrowHelper.InvalidOperationException();
					}
					return _current.Value;
				}
			}
		}

		/// <summary>
		/// 順序付けされたキーを格納しているキーのコレクションを表します。
		/// </summary>
		[System.Serializable()]
		[DebuggerDisplay("Count = {Count}")]
		public sealed class KeyCollection : IKeyCollection<TKey>, System.Collections.Generic.ICollection<TKey>, System.Collections.ICollection, IDisposable {
			/// <summary>
			/// Holds only a reference to the dictionary. Every member reads the dictionary's
			/// current list, so the view reflects later adds and removals.
			/// </summary>
			private OrderedDictionary<TKey, TValue> _dictionary;

			/// <summary>
			/// 指定した Dictionary を照合する KeyCollection クラスの新しいインスタンス
			/// を初期化します。
			/// </summary>
			/// <param name="dictionary">新しい KeyCollection のキーの作成元になる Dictionary</param>
			public KeyCollection(OrderedDictionary<TKey, TValue> dictionary) {
				_dictionary = dictionary;
			}

			#region IDisposable メンバ

			public void Dispose() {
				_dictionary = null;

				System.GC.SuppressFinalize(this);
			}

			#endregion

			/// <summary>
			/// 指定したインデックスに位置するキーを取得します。
			/// </summary>
			/// <param name="index">取得するキーの 0 から始まるインデックス</param>
			public TKey this[int index] {
				get {
					// Same range as the dictionary's index indexer: 0 to Count-1.
					if (index >= _dictionary.Count || index < 0) {
						ThrowHelper.ArgumentOutOfRangeException(ExceptionArgument.index);
					}
					// Keys are returned in list order, so index i here matches index i of the
					// dictionary.
					return _dictionary._list[index].Key;
				}
			}

			/// <summary>
			/// KeyCollection の要素数を取得します。
			/// </summary>
			/// <returns>要素数</returns>
			public int Count {
				get {
					return _dictionary.Count;
				}
			}

			/// <summary>
			/// KeyCollection の要素を指定した配列にコピーします。
			/// </summary>
			/// <param name="array">KeyCollection からコピーされた要素の格納先である、1 次元の Array。
			/// Array の索引は 0 から始まっている必要があります。</param>
			/// <param name="index">array の索引のうち、要素のコピー先の配列に格納を開始する位置。</param>
			public void CopyTo(TKey[] array, int index) {
				// The dictionary's checks are reused, so the same rank, range and size rules apply
				// to key arrays.
				_dictionary.CopyToArrayCheck(array, index);

				var entries = _dictionary._list;
				int count = entries.Count;

				for (int i = 0; i < count; i++) {
					array[index++] = entries[i].Key;
				}
			}

			private void CopyTo(object[] array, int index) {
				_dictionary.CopyToArrayCheck(array, index);

				var entries = _dictionary._list;
				int count = entries.Count;
				// Storing a key into an object[] whose real element type cannot hold TKey raises
				// ArrayTypeMismatchException, which is reported here as an invalid array argument.
				try {
					for (int i = 0; i < count; i++) {
						array[index++] = entries[i].Key;
					}
				}
				catch (ArrayTypeMismatchException) {
					ThrowHelper.ArgumentInvalidTypeException(ExceptionArgument.array);
				}
			}

			#region ICollection<TKey> メンバ

			bool System.Collections.Generic.ICollection<TKey>.IsReadOnly {
				// Reported as read-only because keys can only change through the dictionary
				// itself.
				get { return true; }
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			void System.Collections.Generic.ICollection<TKey>.Add(TKey item) {
				ThrowHelper.NotSupportedException();
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			bool System.Collections.Generic.ICollection<TKey>.Remove(TKey item) {
				ThrowHelper.NotSupportedException();
				// C# requires a return value after the helper call.
				return false;
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			void System.Collections.Generic.ICollection<TKey>.Clear() {
				ThrowHelper.NotSupportedException();
			}

			bool System.Collections.Generic.ICollection<TKey>.Contains(TKey item) {
				// Key membership is answered by the dictionary, so no linear scan of the keys is
				// made.
				return _dictionary.ContainsKey(item);
			}

			#endregion

			#region ICollection メンバ

			bool System.Collections.ICollection.IsSynchronized {
				get { return false; }
			}

			object System.Collections.ICollection.SyncRoot {
				get { return (_dictionary as System.Collections.ICollection).SyncRoot; }
			}

			void System.Collections.ICollection.CopyTo(System.Array array, int index) {
				_dictionary.CopyToArrayCheck(array, index);

				// TKey[] is tried before object[]. When TKey is object, both tests match and the
				// typed path is taken.
				if (array is TKey[]) {
					CopyTo(array as TKey[], index);
				}
				else if (array is object[]) {
					CopyTo(array as object[], index);
				}
				else {
					ThrowHelper.ArgumentInvalidTypeException(ExceptionArgument.array);
				}
			}

			#endregion

			#region IEnumerable<TKey> メンバ

			System.Collections.Generic.IEnumerator<TKey> System.Collections.Generic.IEnumerable<TKey>.GetEnumerator() {
				// Each call creates a new struct enumerator that captures the dictionary's current
				// version.
				return new Enumerator(_dictionary);
			}

			#endregion

			#region IEnumerable メンバ

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
				return new Enumerator(_dictionary);
			}

			#endregion

			/// <summary>
			/// OrderedDictionary&lt;TKey, TValue&gt; の KeyCollection のキーを反復処理する列挙子を列挙します。
			/// </summary>
			[System.Serializable()]
			[DebuggerDisplay("Current = {Current}")]
			public struct Enumerator : System.Collections.Generic.IEnumerator<TKey> {
				// Fields

				private OrderedDictionary<TKey, TValue> _dictionary;
				/// <summary>
				/// Works like the dictionary's own enumerator, but yields only keys.
				/// </summary>
				private System.Collections.Generic.List<IKeyValuePair<TKey, TValue>> _list;
				private TKey _current;
				private int _index;
				private int _version;

				// Structure

				// フィールドを初期化します。
				public Enumerator(OrderedDictionary<TKey, TValue> dictionary) {
					_dictionary = dictionary;
					_list = dictionary._list;
					_current = default(TKey);
					_index = 0;
					// Later changes to the dictionary make MoveNext and Reset throw, because this
					// snapshot no longer matches.
					_version = dictionary._version;
				}

				// Methods

				public void Dispose() {
					_current = default(TKey);
					_index = 0;
					_list = null;
					System.GC.SuppressFinalize(this);
				}

				public TKey Current {
					get {
						if (_index > _list.Count) {
							ThrowHelper.InvalidOperationException();
						}
						return _current;
					}
				}

				public bool MoveNext() {
					if (_version != _dictionary._version) {
						ThrowHelper.InvalidOperationException();
					}

					// Past the end, default(TKey) is stored instead of indexing out of range. The
					// same index scheme applies: _index ends at Count+1.
					_current = _index < _list.Count ? _list[_index].Key : default(TKey);
					_index++;
					return _index <= _list.Count;
				}

				public void Reset() {
					if (_version != _dictionary._version) {
						ThrowHelper.InvalidOperationException();
					}

					// Clears the current key and returns to before the first entry, provided no
					// change has happened since creation.
					_current = default(TKey);
					_index = 0;
				}

				// 明示的インターフェイス メンバー実装

				#region IEnumerator<TKey> メンバ

				object System.Collections.IEnumerator.Current {
					get {
						return Current;
					}
				}
				#endregion
			}
		}

		/// <summary>
		/// OrderedDictionary&lt;TKey, TValue&gt; の値を格納しているコレクションを表します。
		/// </summary>
		[System.Serializable()]
		[DebuggerDisplay("Count = {Count}")]
		public sealed class ValueCollection : IValueCollection<TValue>, System.Collections.Generic.ICollection<TValue>, System.Collections.ICollection, IDisposable {
			/// <summary>
			/// A live view over the dictionary's list, like KeyCollection but for values.
			/// </summary>
			private OrderedDictionary<TKey, TValue> _dictionary;

			/// <summary>
			/// 指定した Dictionary を照合する ValueCollection クラスの新しいインスタンス
			/// を初期化します。
			/// </summary>
			/// <param name="dictionary">新しい ValueCollection の値の作成元になる Dictionary</param>
			public ValueCollection(OrderedDictionary<TKey, TValue> dictionary) {
				_dictionary = dictionary;
			}

			#region IDisposable メンバ

			public void Dispose() {
				_dictionary = null;

				System.GC.SuppressFinalize(this);
			}

			#endregion

			/// <summary>
			/// 指定したインデックスに位置する値を取得、設定します。
			/// </summary>
			/// <param name="index">値を取得、設定する、0 から始まるインデックス</param>
			public TValue this[int index] {
				// Goes through the dictionary's index indexer, so the same range check applies,
				// and a set leaves _version unchanged.
				get { return _dictionary[index]; }
				set { _dictionary[index] = value; }
			}

			/// <summary>
			/// 個数を表します
			/// </summary>
			public int Count {
				get {
					return _dictionary.Count;
				}
			}

			/// <summary>
			/// コレクションの要素を指定した配列にコピーします。
			/// </summary>
			/// <param name="array">要素のコピー先である、1 次元の array。</param>
			/// <param name="index">array の要素の索引のうち、要素のコピー先の配列に格納を開始する位置。</param>
			public void CopyTo(TValue[] array, int index) {
				// Copies values in list order after the same rank, range and size checks the
				// dictionary uses.
				_dictionary.CopyToArrayCheck(array, index);

				var entries = _dictionary._list;
				int count = entries.Count;

				for (int i = 0; i < count; i++) {
					array[index++] = entries[i].Value;
				}
			}

			private void CopyTo(object[] array, int index) {
				_dictionary.CopyToArrayCheck(array, index);

				var entries = _dictionary._list;
				int count = entries.Count;
				// A value that the object[]'s real element type cannot hold is reported as an
				// invalid array argument.
				try {
					for (int i = 0; i < count; i++) {
						array[index++] = entries[i].Value;
					}
				}
				catch (ArrayTypeMismatchException) {
					ThrowHelper.ArgumentInvalidTypeException(ExceptionArgument.array);
				}
			}

			#region ICollection<TValue> メンバ

			bool System.Collections.Generic.ICollection<TValue>.IsReadOnly {
				get { return true; }
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			void System.Collections.Generic.ICollection<TValue>.Add(TValue item) {
				ThrowHelper.NotSupportedException();
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			bool System.Collections.Generic.ICollection<TValue>.Remove(TValue item) {
				ThrowHelper.NotSupportedException();
				return false;
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			void System.Collections.Generic.ICollection<TValue>.Clear() {
				ThrowHelper.NotSupportedException();
			}

			bool System.Collections.Generic.ICollection<TValue>.Contains(TValue item) {
				// Value membership is answered by the dictionary's tree.
				return _dictionary.ContainsValue(item);
			}

			#endregion

			#region ICollection メンバ

			bool System.Collections.ICollection.IsSynchronized {
				get { return false; }
			}

			object System.Collections.ICollection.SyncRoot {
				get { return (_dictionary as System.Collections.ICollection).SyncRoot; }
			}

			void System.Collections.ICollection.CopyTo(System.Array array, int index) {
				_dictionary.CopyToArrayCheck(array, index);

				// TValue[] is tried first. Any other object[] takes the checked path above, and
				// other array types throw.
				if (array is TValue[]) {
					CopyTo(array as TValue[], index);
				}
				else if (array is object[]) {
					CopyTo(array as object[], index);
				}
				else {
					ThrowHelper.ArgumentInvalidTypeException(ExceptionArgument.array);
				}
			}

			#endregion

			#region IEnumerable<TValue> メンバ

			System.Collections.Generic.IEnumerator<TValue> System.Collections.Generic.IEnumerable<TValue>.GetEnumerator() {
				// Each call creates a new struct enumerator with its own version snapshot.
				return new Enumerator(_dictionary);
			}
			#endregion

			#region IEnumerable メンバ

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
				return new Enumerator(_dictionary);
			}
			#endregion

			/// <summary>
			/// OrderedDictionary&lt;TKey, TValue&gt; の ValueCollection の値を反復処理する列挙子を列挙します。
			/// </summary>
			[System.Serializable()]
			[DebuggerDisplay("Current = {Current}")]
			public struct Enumerator : System.Collections.Generic.IEnumerator<TValue> {
				// Fields

				private OrderedDictionary<TKey, TValue> _dictionary;
				/// <summary>
				/// Works like the key enumerator, but yields values.
				/// </summary>
				private System.Collections.Generic.List<IKeyValuePair<TKey, TValue>> _list;
				private TValue _current;
				private int _index;
				private int _version;
				// Structure

				// フィールドを初期化します。
				public Enumerator(OrderedDictionary<TKey, TValue> dictionary) {
					_dictionary = dictionary;
					_list = dictionary._list;
					_current = default(TValue);
					_index = 0;
					_version = dictionary._version;
				}

				// Methods

				public void Dispose() {
					_current = default(TValue);
					_index = 0;
					_list = null;
					System.GC.SuppressFinalize(this);
				}

				public TValue Current {
					get {
						if (_index > _list.Count) {
							ThrowHelper.InvalidOperationException();
						}
						return _current;
					}
				}

				public bool MoveNext() {
					if (_version != _dictionary._version) {
						ThrowHelper.InvalidOperationException();
					}

					// Past the end, default(TValue) is stored. The returned flag turns false once
					// _index exceeds Count.
					_current = _index < _list.Count ? _list[_index].Value : default(TValue);
					_index++;
					return _index <= _list.Count;
				}

				public void Reset() {
					if (_version != _dictionary._version) {
						ThrowHelper.InvalidOperationException();
					}

					_current = default(TValue);
					// Clears the current value and moves back before the first entry, provided the
					// version still matches.
					_index = 0;
				}

				// 明示的インターフェイス メンバー実装

				#region IEnumerator<TValue> メンバ

				object System.Collections.IEnumerator.Current {
					get {
						return Current;
					}
				}
				#endregion
			}
		}
	}
}
