/*
 * Stores key/value pairs in a red-black binary search tree ordered through a KeyComparer wrapper,
 * and exposes it as a dictionary, as read-only key and value views, as a clone and as XML. Add
 * calls the recursive InsertNode, which places the new red node and rebalances on the way back up
 * with colour flips and rotations. Remove calls RemoveNode, which makes one top-down pass that
 * pushes red links downward, then unlinks the last visited node and puts it in the matched node's
 * place. Every enumerator walks the nodes in key order with an explicit stack and compares a
 * snapshot of _version, which Add, Remove and Clear increment. Nodes are themselves the
 * IKeyValuePair entries handed to callers, and removal flags them as deleted. WriteXml emits the
 * comparer, the sync root and then the items in key order, and ReadXml reads that same order back
 * and rebuilds the tree through Add.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace NicoNico.Collections
{
	[Serializable]
	[DebuggerDisplay("Count = {Count}")]
	public partial class RedBlackTree<TKey, TValue> : IDictionary<TKey, TValue>, IDisposable, IXmlSerializable, ICloneable 
		where TKey : IComparable
	{
		#region RedBlackTreeNode

		/// <summary>
		/// Tree node that also serves as the entry object returned by Add and Find, so callers hold
		/// a reference to the live node rather than a copy.
		/// </summary>
		[Serializable]
		[DebuggerDisplay("Key = {Key}, Value = {Value}")]
		private class RedBlackTreeNode : IKeyValuePair<TKey, TValue>
		{
			//KeyValuePairは構造体であるため参照型に変更する
			private TKey _key;
			private TValue _value;

			private RedBlackTreeNode _left;
			private RedBlackTreeNode _right;
			private NodeColor _color;
			/// <summary>
			/// Set by RemoveNode on the node whose key was removed, so a caller still holding that
			/// entry can tell it is no longer in the tree.
			/// </summary>
			private bool _deleted;

			public RedBlackTreeNode(TKey key, TValue value)
			{
				_key = key;
				_value = value;

				// New nodes start red; InsertNode may recolour them, and Add forces the root black
				// afterwards.
				_color = NodeColor.Red;
				_left = null;
				_right = null;
				_deleted = false;
			}

			public TKey Key
			{
				get { return _key; }
				set { _key = value; }
			}

			public TValue Value
			{
				get { return _value; }
				set { _value = value; }
			}

			public NodeColor Color
			{
				get { return _color; }
				set { _color = value; }
			}

			public RedBlackTreeNode Left
			{
				get { return _left; }
				set { _left = value; }
			}

			public RedBlackTreeNode Right
			{
				get { return _right; }
				set { _right = value; }
			}

			/// <summary>
			/// Lets the balancing code treat direction as a bool (true is right, false is left), so
			/// mirrored cases share one code path; for example, this[!isRight] is the sibling side.
			/// </summary>
			public RedBlackTreeNode this[bool isRight]
			{
				get { return isRight ? _right : _left; }
				set 
				{
					if (isRight) _right = value;
					else _left = value;
				}
			}

			public bool IsDeleted
			{
				get { return _deleted; }
				set { _deleted = value; }
			}

			bool IKeyValuePair<TKey, TValue>.IsDeleted
			{
				get { return IsDeleted; }
			}
		}

		#endregion
		#region NodeColor

		private enum NodeColor
		{
			Red,
			Black
		}

		#endregion
		#region Enumerator

		/// <summary>
		/// One in-order enumerator serves three result shapes; _type only changes what the
		/// non-generic Current returns.
		/// </summary>
		[Serializable]
		private sealed class Enumerator : IDictionaryEnumerator<TKey, TValue>, IEnumerator<KeyValuePair<TKey, TValue>>, IEnumerator
		{
			/// <summary>
			/// 戻り値のタイプを表します。
			/// </summary>
			public enum EnumeratorRetType
			{
				DictionaryEntry,
				KeyValuePair,
				IKeyValuePair
			}

			private RedBlackTree<TKey, TValue> _tree;
			private Stack<RedBlackTreeNode> _stack;
			private RedBlackTreeNode _current;
			private EnumeratorRetType _type;
			/// <summary>
			/// Snapshot of the tree's _version taken at construction; any Add, Remove or Clear
			/// afterwards makes MoveNext and Reset throw.
			/// </summary>
			private int _version;

			/// <summary>
			/// Enumerator クラスの新しいインスタンスを初期化します。
			/// </summary>
			/// <param name="tree">走査する RedBlackTree オブジェクト。</param>
			/// <param name="type">走査で返されるオブジェクトの型。</param>
			public Enumerator(RedBlackTree<TKey, TValue> tree, EnumeratorRetType type)
			{
				_tree = tree;

				_stack = null;
				_current = null;
				_type = type;
				_version = tree._version;
			}

			/// <summary>
			/// アンマネージ リソースの解放またはリセットに関連付けられているアプリケーション定義のタスクを実行します。
			/// </summary>
			public void Dispose()
			{
				// Cleared without Reset, which throws once the tree has changed.
				_stack = null;
				_current = null;

				_tree = null;
				GC.SuppressFinalize(this);
			}

			public KeyValuePair<TKey, TValue> Current
			{
				get
				{
					if (_stack == null) ThrowHelper.InvalidOperationException();
					return new KeyValuePair<TKey, TValue>(_current.Key, _current.Value);
				}
			}

			/// <summary>
			/// In-order walk with an explicit stack: push the left spine, pop a node, then push the
			/// left spine of its right subtree. For a root 5 with children 3 and 8, the stack
			/// starts as [5,3], yielding 3, then 5 (pushing 8), then 8.
			/// </summary>
			public bool MoveNext()
			{
				if (_version != _tree._version) ThrowHelper.InvalidOperationException();

				// A null stack means the walk has not started, so the first call builds the
				// initial left spine from the root.
				if (_stack == null)
				{
					_stack = new Stack<RedBlackTreeNode>();
					RedBlackTreeNode node = _tree._root;
					while (node != null)
					{
						_stack.Push(node);
						node = node.Left;
					}
				}

				if (_stack.Count > 0)
				{
					_current = _stack.Pop();
					RedBlackTreeNode node = _current.Right;
					while (node != null)
					{
						_stack.Push(node);
						node = node.Left;
					}
				}
				else
				{
					// Once the stack is empty the state is cleared, so _current becomes null, this
					// call returns false, and Current throws again.
					Reset();
				}

				return _current != null;
			}

			public void Reset()
			{
				if (_version != _tree._version) ThrowHelper.InvalidOperationException();

				_stack = null;
				_current = null;
			}

			object IEnumerator.Current
			{
				get
				{
					//非ジェネリックIEnumeratorにはDispose()がない
					//開発者がDispose()するとは考えづらい

					if (_stack == null) ThrowHelper.InvalidOperationException();
					object value;

					// DictionaryEntry and KeyValuePair results are fresh values; the IKeyValuePair
					// case returns the node itself.
					switch (_type)
					{
						case EnumeratorRetType.DictionaryEntry:
							value = new DictionaryEntry(_current.Key, _current.Value);
							break;
						case EnumeratorRetType.KeyValuePair:
							value = new KeyValuePair<TKey, TValue>(_current.Key, _current.Value);
							break;
						case EnumeratorRetType.IKeyValuePair:
							value = _current;
							break;
						default:
							value = null;
							break;
					}

					return value;
				}
			}

			bool IEnumerator.MoveNext()
			{
				//走査中に_tree._versionが変更されたらInvalidOperationExceptionとする
				return MoveNext();
			}

			void IEnumerator.Reset()
			{
				//走査中に_tree._versionが変更されたらInvalidOperationExceptionとする
				Reset();
			}

			/// <summary>
			/// Returns the live node, which Clone and WriteXml use to read each key and value
			/// without building a KeyValuePair.
			/// </summary>
			IKeyValuePair<TKey, TValue> IDictionaryEnumerator<TKey, TValue>.Entry
			{
				get
				{
					if (_stack == null) ThrowHelper.InvalidOperationException();
					return _current;
				}
			}

			TKey IDictionaryEnumerator<TKey, TValue>.Key
			{
				get
				{
					if (_stack == null) ThrowHelper.InvalidOperationException();
					return _current.Key;
				}
			}

			TValue IDictionaryEnumerator<TKey, TValue>.Value
			{
				get
				{
					if (_current == null) ThrowHelper.InvalidOperationException();
					return _current.Value;
				}
			}
		}

		#endregion
		#region KeyCollection 

		/// <summary>
		/// Read-only view over the tree's keys; it stores no keys of its own and reads Count and
		/// contents from the tree on each call, so it reflects later changes.
		/// </summary>
		[Serializable]
		[DebuggerDisplay("Count = {Count}")]
		public sealed class KeyCollection : ICollection<TKey>, ICollection, IDisposable
		{
			private RedBlackTree<TKey, TValue> _tree;

			public KeyCollection(RedBlackTree<TKey, TValue> tree)
			{
				_tree = tree;
			}

			public void Dispose()
			{
				_tree = null;
				GC.SuppressFinalize(this);
			}

			public int Count
			{
				get { return _tree.Count; }
			}

			/// <summary>
			/// Keys are written in ascending key order, starting at index, after CopyToArrayCheck
			/// has confirmed there is room for Count items.
			/// </summary>
			public void CopyTo(TKey[] array, int index)
			{
				_tree.CopyToArrayCheck(array, index);
				foreach (var pair in _tree)
				{
					array[index++] = pair.Key;
				}
			}

			/// <summary>
			/// Used for object arrays whose runtime element type may not accept TKey; the resulting
			/// ArrayTypeMismatchException is reported as an invalid-type argument error instead.
			/// </summary>
			private void CopyTo(object[] array, int index)
			{
				_tree.CopyToArrayCheck(array, index);
				try
				{
					foreach (var pair in _tree)
					{
						array[index++] = pair.Key;
					}
				}
				catch (ArrayTypeMismatchException)
				{
					//単に型が格納できなかった場合は単に変換に失敗したと判断したい
					ThrowHelper.ArgumentInvalidTypeException(ThrowHelper.ExceptionArgument.array);
				}
			}

			#region ICollection<TKey> 明示的インターフェイスの実装

			/// <summary>
			/// Always reports read-only because the key set can only change through the tree
			/// itself; Add, Remove and Clear below throw NotSupportedException.
			/// </summary>
			bool ICollection<TKey>.IsReadOnly
			{
				get { return true; }
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			void ICollection<TKey>.Add(TKey item)
			{
				ThrowHelper.NotSupportedException();
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			bool ICollection<TKey>.Remove(TKey item)
			{
				ThrowHelper.NotSupportedException();
				return false;
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			void ICollection<TKey>.Clear()
			{
				ThrowHelper.NotSupportedException();
			}

			bool ICollection<TKey>.Contains(TKey item)
			{
				return _tree.ContainsKey(item);
			}

			#endregion
			#region ICollection 明示的インターフェイスの実装

			bool ICollection.IsSynchronized
			{
				get { return false; }
			}

			object ICollection.SyncRoot
			{
				get { return (_tree as ICollection).SyncRoot; }
			}

			void ICollection.CopyTo(Array array, int index)
			{
				_tree.CopyToArrayCheck(array, index);
				// Dispatches on the array's runtime type: a TKey[] is filled directly, any other
				// object[] goes through the checked copy, and other arrays are rejected.
				if (array is TKey[]) CopyTo(array as TKey[], index);
				else if (array is object[]) CopyTo(array as object[], index);
				else ThrowHelper.ArgumentInvalidTypeException(ThrowHelper.ExceptionArgument.array);
			}

			#endregion
			#region IEnumerable<TKey>

			IEnumerator<TKey> IEnumerable<TKey>.GetEnumerator()
			{
				return new Enumerator(_tree);
			}

			#endregion
			#region IEnumerable

			IEnumerator IEnumerable.GetEnumerator()
			{
				return new Enumerator(_tree);
			}

			#endregion
			#region Enumerator

			/// <summary>
			/// KeyCollection 上で反復処理する列挙子を表します。
			/// </summary>
			[Serializable]
			[DebuggerDisplay("Current = {Current}")]
			public struct Enumerator : IEnumerator<TKey>
			{
				/// <summary>
				/// Same stack-based in-order walk and version check as the tree's enumerator, but
				/// Current yields only the key.
				/// </summary>
				private RedBlackTree<TKey, TValue> _tree;
				private Stack<RedBlackTreeNode> _stack;
				private RedBlackTreeNode _current;
				private int _version;

				/// <summary>
				/// KeyCollection.Enumerator クラスの新しいインスタンスを初期化します。
				/// </summary>
				/// <param name="tree">走査する RedBlackTree オブジェクト。</param>
				public Enumerator(RedBlackTree<TKey, TValue> tree)
				{
					_tree = tree;

					_stack = null;
					_current = null;
					_version = tree._version;
				}

				/// <summary>
				/// アンマネージ リソースの解放またはリセットに関連付けられているアプリケーション定義のタスクを実行します。
				/// </summary>
				public void Dispose()
				{
					_stack = null;
					_current = null;

					_tree = null;
					GC.SuppressFinalize(this);
				}

				public TKey Current
				{
					get { 
						if (_stack == null) ThrowHelper.InvalidOperationException();
						return _current.Key; 
					}
				}

				/// <summary>
				/// Throws if the tree changed since this enumerator was created; otherwise advances
				/// exactly as the tree enumerator does.
				/// </summary>
				public bool MoveNext()
				{
					if (_version != _tree._version) ThrowHelper.InvalidOperationException();

					if (_stack == null)
					{
						_stack = new Stack<RedBlackTreeNode>();
						RedBlackTreeNode node = _tree._root;
						while (node != null)
						{
							_stack.Push(node);
							node = node.Left;
						}
					}

					if (_stack.Count > 0)
					{
						_current = _stack.Pop();
						RedBlackTreeNode node = _current.Right;
						while (node != null)
						{
							_stack.Push(node);
							node = node.Left;
						}
					}
					else
					{
						Reset();
					}

					return _current != null;
				}

				public void Reset()
				{
					if (_version != _tree._version) ThrowHelper.InvalidOperationException();

					_stack = null;
					_current = null;
				}

				#region 明示的インターフェイスの実装

				object IEnumerator.Current
				{
					get { return Current; }
				}

				#endregion
			}

			#endregion
		}

		#endregion
		#region ValueCollection

		/// <summary>
		/// Read-only view over the values, in key order, backed entirely by the tree like
		/// KeyCollection.
		/// </summary>
		[Serializable]
		[DebuggerDisplay("Count = {Count}")]
		public sealed class ValueCollection : ICollection<TValue>, ICollection
		{
			private RedBlackTree<TKey, TValue> _tree;

			public ValueCollection(RedBlackTree<TKey, TValue> tree)
			{
				_tree = tree;
			}

			public void Dispose()
			{
				_tree = null;
				GC.SuppressFinalize(this);
			}

			public int Count
			{
				get { return _tree.Count; }
			}

			public void CopyTo(TValue[] array, int index)
			{
				_tree.CopyToArrayCheck(array, index);
				foreach (var pair in _tree)
				{
					array[index++] = pair.Value;
				}
			}

			private void CopyTo(object[] array, int index)
			{
				_tree.CopyToArrayCheck(array, index);
				try
				{
					foreach (var pair in _tree)
					{
						array[index++] = pair.Value;
					}
				}
				catch (ArrayTypeMismatchException)
				{
					//単に型が格納できなかった場合は単に変換に失敗したと判断したい
					ThrowHelper.ArgumentInvalidTypeException(ThrowHelper.ExceptionArgument.array);
				}
			}

			#region ICollection<TValue> 明示的インターフェイスの実装

			bool ICollection<TValue>.IsReadOnly
			{
				get { return true; }
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			void ICollection<TValue>.Add(TValue item)
			{
				ThrowHelper.NotSupportedException();
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			bool ICollection<TValue>.Remove(TValue item)
			{
				ThrowHelper.NotSupportedException();
				return false;
			}

			[EditorBrowsable(EditorBrowsableState.Never)]
			void ICollection<TValue>.Clear()
			{
				ThrowHelper.NotSupportedException();
			}

			bool ICollection<TValue>.Contains(TValue item)
			{
				// Delegates to ContainsValue, which is a linear scan over every entry.
				return _tree.ContainsValue(item);
			}

			#endregion
			#region ICollection 明示的インターフェイスの実装

			bool ICollection.IsSynchronized
			{
				get { return false; }
			}

			object ICollection.SyncRoot
			{
				get { return (_tree as ICollection).SyncRoot; }
			}

			void ICollection.CopyTo(Array array, int index)
			{
				_tree.CopyToArrayCheck(array, index);
				// Same dispatch as the key view: TValue[] directly, object[] with a type-mismatch
				// check, anything else rejected.
				if (array is TValue[]) CopyTo(array as TValue[], index);
				else if (array is object[]) CopyTo(array as object[], index);
				else ThrowHelper.ArgumentInvalidTypeException(ThrowHelper.ExceptionArgument.array);
			}

			#endregion
			#region IEnumerable<TValue> 明示的インターフェイスの実装

			IEnumerator<TValue> IEnumerable<TValue>.GetEnumerator()
			{
				return new Enumerator(_tree);
			}

			#endregion
			#region IEnumerable 明示的インターフェイスの実装

			IEnumerator IEnumerable.GetEnumerator()
			{
				return new Enumerator(_tree);
			}

			#endregion
			#region Enumerator

			/// <summary>
			/// ValueCollection 上で反復処理する列挙子を表します。
			/// </summary>
			[Serializable]
			[DebuggerDisplay("Current = {Current}")]
			public struct Enumerator : IEnumerator<TValue>
			{
				private RedBlackTree<TKey, TValue> _tree;
				private Stack<RedBlackTreeNode> _stack;
				private RedBlackTreeNode _current;
				private int _version;

				/// <summary>
				/// ValueCollection.Enumerator クラスの新しいインスタンスを初期化します。
				/// </summary>
				/// <param name="tree">走査する RedBlackTree オブジェクト。</param>
				public Enumerator(RedBlackTree<TKey, TValue> tree)
				{
					_tree = tree;

					_stack = null;
					_current = null;
					_version = tree._version;
				}

				/// <summary>
				/// アンマネージ リソースの解放またはリセットに関連付けられているアプリケーション定義のタスクを実行します。
				/// </summary>
				public void Dispose()
				{
					_stack = null;
					_current = null;

					_tree = null;
					GC.SuppressFinalize(this);
				}

				public TValue Current
				{
					get
					{
						if (_stack == null) ThrowHelper.InvalidOperationException();
						return _current.Value;
					}
				}

				public bool MoveNext()
				{
					if (_version != _tree._version) ThrowHelper.InvalidOperationException();

					if (_stack == null)
					{
						_stack = new Stack<RedBlackTreeNode>();
						RedBlackTreeNode node = _tree._root;
						while (node != null)
						{
							_stack.Push(node);
							node = node.Left;
						}
					}

					if (_stack.Count > 0)
					{
						_current = _stack.Pop();
						RedBlackTreeNode node = _current.Right;
						while (node != null)
						{
							_stack.Push(node);
							node = node.Left;
						}
					}
					else
					{
						Reset();
					}

					return _current != null;
				}

				public void Reset()
				{
					if (_version != _tree._version) ThrowHelper.InvalidOperationException();

					_stack = null;
					_current = null;
				}

				#region 明示的インターフェイスの実装

				object IEnumerator.Current
				{
					get { return Current; }
				}

				#endregion
			}

			#endregion
		}

		#endregion

		#region フィールド

		/// <summary>
		/// Null when the tree is empty; Add and RemoveNode reassign it after every change and
		/// recolour it black.
		/// </summary>
		private RedBlackTreeNode _root;
		/// <summary>
		/// Kept in step by Add and RemoveNode; it is never computed from the nodes.
		/// </summary>
		private int _count;

		/// <summary>
		/// Views are created on first access of Keys or Values and then reused.
		/// </summary>
		private KeyCollection _keys = null;
		private ValueCollection _values = null;

		/// <summary>
		/// Also acts as the disposed marker: Dispose sets it to null, and Disposed reports that
		/// state.
		/// </summary>
		private KeyComparer<TKey> _keyComparer;		//比較に用必要
		private object _syncRoot;					//ICollectionのSyncRoot特性に必要
		/// <summary>
		/// Incremented by Add, Remove (on a non-empty tree) and Clear, and compared by every
		/// enumerator; the indexer setter changes a value without incrementing it.
		/// </summary>
		private int _version;						//列挙子の内部で使用され、変更を検知するのに使用される
		#endregion

		/// <summary>
		/// <see cref="RedBlackTree{TKey,TValue}"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		public RedBlackTree()
			: this(Comparer<TKey>.Default)
		{
		}

		/// <summary>
		/// <see cref="RedBlackTree{TKey,TValue}"/> クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="comparer">項目を並べ替えるために使用する <see cref="IComparer{TKey}"/> 実装。</param>
		public RedBlackTree(IComparer<TKey> comparer)
		{
			_root = null;
			_count = 0;

			_keys = null;
			_values = null;

			// Every key comparison in the tree goes through this wrapper around the supplied
			// comparer.
			_keyComparer = new KeyComparer<TKey>(comparer);
			_syncRoot = null;

			_version = 0;
		}

		/// <summary>
		/// アンマネージ リソースの解放またはリセットに関連付けられているアプリケーション定義のタスクを実行します。
		/// </summary>
		public virtual void Dispose()
		{
			// Only drops references; nodes already handed out stay usable, while later operations
			// that need _keyComparer will fail.
			_root = null;

			_keys = null;
			_values = null;

			_keyComparer = null;
			_syncRoot = null;

			GC.SuppressFinalize(this);
		}

		[Browsable(false)]
		protected bool Disposed
		{
			// True once Dispose has cleared the comparer.
			get { return _keyComparer == null; }
		}

		public TValue this[TKey key]
		{
			get
			{
				RedBlackTreeNode node = FindNode(key);
				if (node == null) ThrowHelper.KeyNotFoundException();
				return node.Value;
			}
			set
			{
				// The setter only replaces the value of an existing key; a missing key throws
				// KeyNotFoundException instead of adding it.
				RedBlackTreeNode node = FindNode(key);
				if (node == null) ThrowHelper.KeyNotFoundException();
				else node.Value = value;
			}
		}

		public int Count
		{
			get { return _count; }
		}

		public ICollection<TKey> Keys
		{
			get
			{
				// Created lazily so a tree that never uses Keys does not allocate the view.
				if (_keys == null)
					_keys = new KeyCollection(this);
				return _keys;
			}
		}

		public ICollection<TValue> Values
		{
			get
			{
				if (_values == null)
					_values = new ValueCollection(this);
				return _values;
			}
		}

		public IComparer<TKey> KeyComparer
		{
			get { return _keyComparer; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// 指定したキーと値の組を追加します。
		/// </summary>
		/// <param name="key">追加するキー。</param>
		/// <param name="value">追加する値。</param>
		/// <returns>追加したキーと値の組を格納する <see cref="IKeyValuePair{TKey,TValue}"/>。</returns>
		public IKeyValuePair<TKey, TValue> Add(TKey key, TValue value)
		{
			// A null key is rejected before the version changes; a duplicate key throws from
			// InsertNode before _count is incremented.
			if (key == null) ThrowHelper.ArgumentNullException(ThrowHelper.ExceptionArgument.key);

			_version++;

			var node = new RedBlackTreeNode(key, value);
			// InsertNode can rotate at the top, so the returned subtree root replaces _root, and
			// the root is then forced black to keep the colour rule.
			_root = InsertNode(_root, node);
			_root.Color = NodeColor.Black;

			_count++;

			// Returns the node itself, which stays valid after later rebalancing because rotations
			// move nodes without copying them.
			return node;
		}

		/// <summary>
		/// 指定したキーを削除します。
		/// </summary>
		/// <param name="key">削除するキー。</param>
		/// <returns>キーが指定されたキーと一致する要素が <see cref="RedBlackTree{TKey,TValue}"/> 内で見つかった場合は true。それ以外の場合は false。</returns>
		public bool Remove(TKey key)
		{
			if (key == null) ThrowHelper.ArgumentNullException(ThrowHelper.ExceptionArgument.key);
			// An empty tree returns false without changing _version, so open enumerators keep
			// working.
			if (_root == null) return false;

			_version++;

			return RemoveNode(key);
		}

		/// <summary>
		/// <see cref="RedBlackTree{TKey,TValue}"/> からすべてのキーと値を削除します。
		/// </summary>
		public void Clear()
		{
			// Detaches every node at once; nodes already handed out are not marked as deleted.
			_version++;

			_root = null;
			_count = 0;
		}

		/// <summary>
		/// 指定したキーが RedBlackTree 内に存在するかどうかを示す値を返します。
		/// </summary>
		/// <param name="key">検索するキー。</param>
		/// <returns>RedBlackTree に key が見つかった場合は true。それ以外の場合は false。</returns>
		public bool ContainsKey(TKey key)
		{
			return FindNode(key) != null;
		}

		/// <summary>
		/// 指定した値が RedBlackTree 内に存在するかどうかを示す値を返します。
		/// </summary>
		/// <param name="value">検索する値。</param>
		/// <returns>RedBlackTree に value が見つかった場合は true。それ以外の場合は false。</returns>
		public bool ContainsValue(TValue value)
		{
			// Walks every entry in key order and compares with the default equality comparer, so
			// the cost grows with Count.
			foreach (var pair in this)
			{
				if (EqualityComparer<TValue>.Default.Equals(value, pair.Value)) return true;
			}
			return false;
		}

		/// <summary>
		/// キーの順に反復処理する列挙子を返します。
		/// </summary>
		/// <returns>キーと値の組を列挙する列挙子。</returns>
		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			// The KeyValuePair result type makes the non-generic Current return KeyValuePair
			// values.
			return new Enumerator(this, Enumerator.EnumeratorRetType.KeyValuePair);
		}

		/// <summary>
		/// 指定したキーに関連付けられている値を取得します。
		/// </summary>
		/// <param name="key">値を取得するキー。</param>
		/// <param name="value">キーが見つかった場合はその値。それ以外の場合は既定値。</param>
		/// <returns>キーが見つかった場合は true。それ以外の場合は false。</returns>
		public bool TryGetValue(TKey key, out TValue value)
		{
			// A null key throws from FindNode rather than returning false.
			RedBlackTreeNode node = FindNode(key);
			if (node == null)
			{
				value = default(TValue);
				return false;
			}
			else
			{
				value = node.Value;
				return true;
			}
		}
		
		/// <summary>
		/// 指定したキーを含む要素を取得します。
		/// </summary>
		/// <param name="key">キーを含む要素を取得するキー。</param>
		/// <returns>指定したキーを含む要素。見つからなかった場合は null。</returns>
		public IKeyValuePair<TKey, TValue> Find(TKey key)
		{
			return FindNode(key);
		}

		/// <summary>
		/// <see cref="RedBlackTree{TKey,TValue}"/> のコピーを作り、新しいインスタンスを返します。
		/// </summary>
		/// <returns>このインスタンスのコピーである新しい <see cref="RedBlackTree{TKey,TValue}"/>。</returns>
		public RedBlackTree<TKey, TValue> Clone()
		{
			// The copy uses the same underlying comparer and new nodes, so entries of the two
			// trees are independent; for example, removing from one does not flag entries in the
			// other.
			var clone = new RedBlackTree<TKey, TValue>(_keyComparer.IComparer);
			// Iterating in key order and re-adding each pair rebuilds a balanced tree through the
			// normal insertion path.
			IDictionaryEnumerator<TKey, TValue> enumerator = new Enumerator(this, Enumerator.EnumeratorRetType.IKeyValuePair);

			while (enumerator.MoveNext())
			{
				var pair = enumerator.Entry;
				clone.Add(pair.Key, pair.Value);
			}

			return clone;
		}

		#region プライベートメソッド

		/// <summary>
		/// 1 次元配列用の Array クラスを受け取り、ターゲット配列の特定のインデックス位置から始まる RedBlackTree 全体を Array 互換のインスタンスにコピーします。
		/// </summary>
		/// <param name="array">RedBlackTree から要素をコピーするターゲットの 1 次元配列。</param>
		/// <param name="index">コピーの開始位置となる、array の 0 から始まるインデックス。</param>
		/// <exception cref="ArgumentNullException">array が null です。</exception>
		/// <exception cref="ArgumentOutOfRangeException">index が 0 より小さいです。</exception>
		/// <exception cref="ArgumentException">ソース配列の要素数が、array の index から配列の末尾までに格納できる数を超えています。</exception>
		/// <exception cref="ArgumentInvalidTypeException">ソース配列の要素を array 型に変換できません。</exception>
		private void CopyToArrayCheck(Array array, int index)
		{
			// Validation shared by every CopyTo: the array must be one-dimensional, index must lie
			// within it, and the remaining room must hold all entries.
			if (array == null) ThrowHelper.ArgumentNullException(ThrowHelper.ExceptionArgument.array);
			if (array.Rank != 1) ThrowHelper.ArgumentInvalidTypeException(ThrowHelper.ExceptionArgument.array);
			if (index < 0 || index > array.GetLowerBound(0) + array.Length) ThrowHelper.ArgumentOutOfRangeException(ThrowHelper.ExceptionArgument.index);
			// For example, Length 10 and index 7 leave room for 3, so a tree with 4 entries
			// throws.
			if (array.Length - index < _count) ThrowHelper.ArgumentSmallOfSizeException(ThrowHelper.ExceptionArgument.array);
		}

		/// <summary>
		/// ノードを挿入します。
		/// </summary>
		/// <param name="rootNode">挿入の対象となるノード。</param>
		/// <param name="newNode">挿入するノード。</param>
		/// <returns>新しいノード。</returns>
		private RedBlackTreeNode InsertNode(RedBlackTreeNode rootNode, RedBlackTreeNode newNode)
		{
			//ノードが空ならばルートを新しいノードにして終わり

			if (rootNode == null)
			{
				// An empty subtree becomes the new red node; the parent call on the way up decides
				// whether any rebalancing is needed.
				rootNode = newNode;
			}
			else if (_keyComparer.Compare(newNode.Key, rootNode.Key) != 0)
			{
				//比較対象が小さければ左の子ノードに対して挿入

				bool isRight = _keyComparer.Compare(rootNode.Key, newNode.Key) < 0;
				// A greater key goes right, a smaller one left; the recursive result may be a
				// rotated subtree, so the child link is reassigned.
				rootNode[isRight] = InsertNode(rootNode[isRight], newNode);

				// Only a red child can start a red-red violation, so nothing is done when the
				// updated child is black.
				if (IsRed(rootNode[isRight]))
				{
					//ノードを挿入したとき、ノードが追加されたノードが赤だったら
					//部分木の回転をする

					if (IsRed(rootNode[!isRight]))
					{
						//色変えパターン
						rootNode.Color = NodeColor.Red;
						// Both children red: flipping colours moves the red up one level, and a
						// resulting violation higher up is handled by the caller's frame or by Add
						// recolouring the root.
						rootNode.Left.Color = NodeColor.Black;
						rootNode.Right.Color = NodeColor.Black;
					}
					else
					{
						//回転パターン
						if (IsRed(rootNode[isRight][isRight]))
						{
							// Outer grandchild red (for example right-right): one rotation lifts
							// the child above rootNode; SingleRotation also recolours so the new
							// top is black and the old top red.
							rootNode = SingleRotation(rootNode, !isRight);
						}
						else if (IsRed(rootNode[isRight][!isRight]))
						{
							// Inner grandchild red (for example right-left): the child is first
							// rotated, then rootNode, which lifts the grandchild to the top.
							rootNode = DoubleRotation(rootNode, !isRight);
						}
					}
				}
			}
			else
			{
				//該当するキーが見つかった
				ThrowHelper.KeyConflictException();
			}

			// Returns the subtree's possibly new root so the caller can relink it.
			return rootNode;
		}

		/// <summary>
		/// ノードを削除します
		/// </summary>
		/// <param name="key">削除するノードが持つキー</param>
		/// <returns>削除した場合は true。それ以外の場合は false。</returns>
		private bool RemoveNode(TKey key)
		{
			// A sentinel above the real root whose right link holds _root, so changes to the root
			// need no special case; its default key is never compared because the walk starts at
			// its child.
			var head = new RedBlackTreeNode(default(TKey), default(TValue));
			RedBlackTreeNode parent = head;
			RedBlackTreeNode ancestor = null;
			RedBlackTreeNode node = null;
			RedBlackTreeNode found = null;

			bool isRight = true;

			//赤の4ノードを分割しながら降っていく
			head.Right = _root;
			// Top-down pass: each step moves node and parent down one level while ancestor trails
			// behind, and fixes colours so the next step lands on a red node or a node with a red
			// child.
			while (parent[isRight] != null)
			{
				//1つ前のノード向きを要親ノードの向きにする
				bool pR = isRight;

				//ノードを次のノードに進める
				ancestor = node;
				// After this line parent is the node being examined, node is its parent, and
				// ancestor is node's parent, used when a rotation must be relinked above node.
				node = parent;
				parent = parent[isRight];

				//現在のノードと比較していく
				int result = _keyComparer.Compare(parent.Key, key);
				// Once the key matches, isRight becomes false and the walk turns left, and from
				// then on every key is smaller so it keeps going right: the pass ends at the
				// in-order predecessor, or at the match itself when it has no left child.
				isRight = result < 0;

				//検索する値を葉に下ろせば削除できるので、検索値一致を記録
				if (result == 0) found = parent;

				//赤の4ノードを分割
				if (IsBlack(parent) && IsBlack(parent[isRight]))
				{
					// A red child on the far side is rotated up so parent becomes red; node is
					// then redirected to the rotated subtree so the following steps use the right
					// parent link.
					if (IsRed(parent[!isRight]))
					{
						//赤だったら色替えなし回転
						node = node[pR] = SingleRotation(parent, isRight);
					}
					else if (IsBlack(parent[isRight]))
					{
						//赤でなければ兄ノードをチェック
						RedBlackTreeNode sibling = node[!pR];

						// With no sibling there is nothing to borrow from or flip with, and no
						// change is made at this level.
						if (sibling != null)
						{
							// Sibling with two black children: a colour flip turns parent and
							// sibling red and node black.
							if (IsBlack(sibling.Left) && IsBlack(sibling.Right))
							{
								//兄ノードと子ノードが存在して黒なら分割
								node.Color = NodeColor.Black;
								sibling.Color = NodeColor.Red;
								parent.Color = NodeColor.Red;
							}
							else
							{
								//回転用の向きを計算
								bool dR = ancestor.Right == node;

								//兄ノードと子ノードが存在して赤が含まれているならば回転
								if (IsRed(sibling[pR]))
								{
									//左の甥が赤ならば二重回転
									ancestor[dR] = DoubleRotation(node, pR);
								}
								else if (IsRed(sibling[!pR]))
								{
									//右の甥が赤ならば単一回転
									ancestor[dR] = SingleRotation(node, pR);
								}

								//親の色変えするならば子の色変え必要
								parent.Color = ancestor[dR].Color = NodeColor.Red;
								// After either rotation the new subtree top is red with two black
								// children, the same shape the colour flip produces.
								ancestor[dR].Left.Color = NodeColor.Black;
								ancestor[dR].Right.Color = NodeColor.Black;

							}
						}
					}
				}
			}

			//検索値一致があったら
			if (found != null)
			{
				//子が2つあっても、どっちかの子と入れ替えれば1個か0個になる
				//入れ替えが起きるたびに検索する値が変わるので検索一致値を新しい検索値とする
				//ループを抜けたノードは必ず子が1つ以下なので削除開始

				//削除値と検索値
				found.IsDeleted = true;

				//削除ノードの親が削除する方向の子に、削除する子と逆方向の子あるいは子がなければnull
				node[node.Right == parent] = parent[parent.Left == null];

				// The last visited node, which has at most one child, is unlinked above; when it is
				// not the matched node, it then takes the matched node's place, links and colour,
				// so every entry handed out by Add or Find keeps its own key and value.
				if (parent != found)
				{
					// Looks up the link that points to the matched node by walking down from the
					// sentinel with the same key, so the replacement can be attached where the
					// match was.
					RedBlackTreeNode link = head;
					isRight = true;
					while (link[isRight] != found)
					{
						link = link[isRight];
						isRight = _keyComparer.Compare(link.Key, key) < 0;
					}
					// The replacement takes over both child links and the colour, so the shape and
					// colouring around that position stay as they were.
					parent.Left = found.Left;
					parent.Right = found.Right;
					parent.Color = found.Color;
					// The matched node is now unlinked, and the entry it represents keeps its own
					// key and value.
					link[isRight] = parent;
				}
			}

			//検索値をルートを書き換える
			_root = head.Right;
			// Rotations during the pass may have replaced the root, so it is read back from the
			// sentinel and forced black.
			if (_root != null) _root.Color = NodeColor.Black;

			// A key that never matched still runs the full pass, which may have recoloured or
			// rotated nodes, but the count is unchanged and false is returned.
			if (found != null)
			{
				//ここでカウントを減らす
				_count--;
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// 単一回転を行います。
		/// </summary>
		/// <param name="node">現在の親のノード。</param>
		/// <param name="direction">回転の向き。</param>
		/// <returns>回転したあとの親のノード。</returns>
		private RedBlackTreeNode SingleRotation(RedBlackTreeNode node, bool direction)
		{
			//回転させて色を変える

			RedBlackTreeNode child = node[!direction];
			// Rotates toward direction: the child on the opposite side becomes the subtree top,
			// takes node on its direction side, and hands its former direction-side child to node.
			node[!direction] = child[direction];
			child[direction] = node;

			//色を変える
			node.Color = NodeColor.Red;
			child.Color = NodeColor.Black;

			return child;
		}

		/// <summary>
		/// 二重回転を行います。
		/// </summary>
		/// <param name="node">現在の親のノード。</param>
		/// <param name="direction">回転の向き。</param>
		/// <returns>回転したあとの親のノード。</returns>
		private RedBlackTreeNode DoubleRotation(RedBlackTreeNode node, bool direction)
		{
			//回転を2回する

			node[!direction] = SingleRotation(node[!direction], !direction);
			// First rotates the child on the opposite side away from direction, turning an inner
			// grandchild into an outer one, then lifts it with a second single rotation.
			return SingleRotation(node, direction);
		}

		/// <summary>
		/// ノードが存在して、かつ赤ならば true を返します。
		/// </summary>
		/// <param name="node">識別するノード。</param>
		/// <returns>ノードが存在して、かつ赤ならば true</returns>
		private bool IsRed(RedBlackTreeNode node)
		{
			// Null counts as black, so missing children never trigger red rules.
			return node != null && node.Color == NodeColor.Red;
		}

		/// <summary>
		/// ノードが存在しないか、黒ならば true を返します。
		/// </summary>
		/// <param name="node">識別するノード。</param>
		/// <returns>ノードが存在しないか、黒ならば true</returns>
		private bool IsBlack(RedBlackTreeNode node)
		{
			// Null links count as black, matching the usual red-black convention for empty leaves.
			return node == null || node.Color == NodeColor.Black;
		}

		/// <summary>
		/// 指定したキーを含むノードを検索します。
		/// </summary>
		/// <param name="key">キー。</param>
		/// <returns>指定したキーを含むノード。見つからなかった場合は null。</returns>
		private RedBlackTreeNode FindNode(TKey key)
		{
			// A null key always throws here, so indexer, ContainsKey, TryGetValue and Find all
			// reject null keys.
			if (key == null) ThrowHelper.ArgumentNullException(ThrowHelper.ExceptionArgument.key);

			RedBlackTreeNode node = _root;
			if (_root != null)
			{
				while (node != null)
				{
					// Standard binary search; the loop ends on a match or on a null link, which is
					// returned as not found.
					int order = _keyComparer.Compare(key, node.Key);
					if (order == 0) break;
					else if (order < 0) node = node.Left;
					else node = node.Right;
				}
			}

			return node;
		}

		#endregion


		object ICloneable.Clone()
		{
			return Clone();
		}

		public XmlSchema GetSchema()
		{
			// XML serializers ignore the schema for IXmlSerializable types, so none is provided.
			return null;	//スキーマに基づいた独自の動作をしないので null
		}

		public void ReadXml(XmlReader reader)
		{
			// An empty element carries no comparer or items, so the tree is left as it is.
			if (reader.IsEmptyElement) return;
			
			XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
			XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

			// Steps past the wrapping start element; the content must then be KeyComparer,
			// SyncRoot and the Item elements, in the order WriteXml writes them.
			reader.Read();

			//Comparerプロパティ
			reader.ReadStartElement("KeyComparer");

			// Replaces the comparer before any item is added, so the restored items are ordered by
			// the serialized comparer.
			_keyComparer = new XmlSerializer(typeof(KeyComparer<TKey>)).Deserialize(reader) as KeyComparer<TKey>;	//省略不可
			
			reader.ReadEndElement();
			reader.MoveToContent();	//空白ノードを調整

			//SyncRootプロパティ
			reader.ReadStartElement("SyncRoot");

			// Reads back whatever SyncRoot held when written, which may be null.
			_syncRoot = new XmlSerializer(typeof(object)).Deserialize(reader);

			reader.ReadEndElement();
			reader.MoveToContent();	//空白ノードを調整

			//Item
			while (reader.NodeType != XmlNodeType.EndElement)
			{
				// Each Item must contain a Key element followed by a Value element.
				reader.ReadStartElement("Item");

				//Key
				reader.ReadStartElement("Key");
				TKey key = (TKey)keySerializer.Deserialize(reader);
				reader.ReadEndElement();

				//Value
				reader.ReadStartElement("Value");
				TValue value = (TValue)valueSerializer.Deserialize(reader);
				reader.ReadEndElement();

				// Goes through Add, so the count and balance are rebuilt, entries are added to any
				// already present, and a repeated key throws.
				Add(key, value);

				reader.ReadEndElement();
				reader.MoveToContent();	
			}

			// Consumes the wrapping end element so the reader is left after this tree's XML.
			reader.ReadEndElement();

			//Countは Add されるのでシリアライズ不要
		}

		public void WriteXml(XmlWriter writer)
		{
			// Writes the comparer, the sync root and then one Item per entry in key order,
			// matching what ReadXml expects.
			XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
			XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));

			//Comparerプロパティ
			//SyncRootプロパティ
			//Itemプロパティ
			{
				//Comparerプロパティ
				writer.WriteStartElement("KeyComparer");

				// Serialized as KeyComparer so ReadXml can restore it with the same type.
				new XmlSerializer(typeof(KeyComparer<TKey>)).Serialize(writer, _keyComparer);

				writer.WriteEndElement();

				//SyncRootプロパティ
				writer.WriteStartElement("SyncRoot");

				new XmlSerializer(typeof(object)).Serialize(writer, _syncRoot);	//object型でなければTypeが必要とエラー

				writer.WriteEndElement();

				//Itemプロパティを書く
				IDictionaryEnumerator<TKey, TValue> enumerator = new Enumerator(this, Enumerator.EnumeratorRetType.IKeyValuePair);
				// Uses the node-returning enumerator so each key and value are read directly from
				// Entry.
				while (enumerator.MoveNext())
				{
					var pair = enumerator.Entry;
					writer.WriteStartElement("Item");

					//Key
					writer.WriteStartElement("Key");

					keySerializer.Serialize(writer, pair.Key);

					writer.WriteEndElement();

					//Value
					writer.WriteStartElement("Value");

					valueSerializer.Serialize(writer, pair.Value);

					writer.WriteEndElement();

					writer.WriteEndElement();
				}
			}
		}

		#region マネージドインターフェイスの実装

		void IDictionary<TKey, TValue>.Add(TKey key, TValue value)
		{
			// The interface version discards the returned entry; duplicates still throw.
			Add(key, value);
		}

		void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> item)
		{
			Add(item.Key, item.Value);
		}

		bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
		{
			// The pair is removed only when Contains finds both its key and its value.
			return (this as ICollection<KeyValuePair<TKey, TValue>>).Contains(item) && Remove(item.Key);
		}

		bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> item)
		{
			// A pair matches only when the key exists and its stored value equals the given value
			// by default equality.
			var node = FindNode(item.Key);
			if (node != null)
			{
				return EqualityComparer<TValue>.Default.Equals(item.Value, node.Value);
			}
			else
			{
				return false;
			}
		}

		void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int index)
		{
			CopyToArrayCheck(array, index);
			// Copies in key order, after the shared size and index checks.
			foreach (var item in this) array[index++] = item;
		}

		IEnumerator<KeyValuePair<TKey, TValue>> IEnumerable<KeyValuePair<TKey, TValue>>.GetEnumerator()
		{
			return GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			// Returns the KeyValuePair-shaped enumerator, so non-generic callers receive boxed
			// KeyValuePair values.
			return GetEnumerator();
		}
		#endregion
	}
}
