using System;
using System.Collections.Generic;

namespace NicoNico.Collections
{
	/// <summary>
	/// 指定した IComparer 実装を使用して、キーを比較します。
	/// </summary>
	[Serializable]
	public class KeyComparer<T> : IComparer<T>, System.Collections.IComparer
	{
		/// <summary>
		/// Wraps an IComparer&lt;T&gt; so that it also serves as a non-generic IComparer.
		/// </summary>
		private readonly IComparer<T> _comparer;

		/// <summary>
		/// 既定の比較子を取得し、 KeyComparerクラスの新しいインスタンスを、
		/// このプロパティで取得した KeyComparer 実装を使用して初期化します。
		/// </summary>
		public KeyComparer()
		{
			_comparer = Comparer<T>.Default;
		}

		/// <summary>
		/// 指定した IComparer 実装を使用して、KeyComparerクラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="comparer">要素を比較するときに使用する IComparer 実装。</param>
		public KeyComparer(IComparer<T> comparer)
		{
			_comparer = comparer;
		}

		/// <summary>
		/// System.Comparison[T] (Visual Basic では Delegate) を使用して、KeyComparerの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="comparison">比較対象の要素を比較するときに使用する Comparison(T)。</param>
		public KeyComparer(Comparison<T> comparison)
		{
			_comparer = new KeyComparison<T>(comparison);
		}

		/// <summary>
		/// Deserialization always restores the default comparer; a custom comparer or Comparison is
		/// not kept.
		/// </summary>
		protected KeyComparer(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
		{
			_comparer = Comparer<T>.Default;
		}

		/// <summary>
		/// KeyComparer&lt;T&gt; インスタンスの IComparer[T] 実装を取得します。
		/// </summary>
		public IComparer<T> IComparer { get { return _comparer; } }

		#region IComparer 関連の実装

		/// <summary>
		/// 指定したオブジェクトを比較し、一方が他方より小さいか、等しいか、または大きいかを示す値を返します。
		/// </summary>
		/// <param name="x">比較する最初のオブジェクト。</param>
		/// <param name="y">比較する 2 番目のオブジェクト。</param>
		/// <returns>
		/// 値 条件 負数 x が y より小さい。 ゼロ x が y と等しい。 正数 x が y より大きい。
		/// </returns>
		public virtual Int32 Compare(T x, T y)
		{
			return _comparer.Compare(x, y);
		}

		/// <summary>
		/// 指定したオブジェクトを比較し、一方が他方より小さいか、等しいか、または大きいかを示す値を返します。
		/// </summary>
		/// <param name="x">比較する最初のオブジェクト。</param>
		/// <param name="y">比較する 2 番目のオブジェクト。</param>
		/// <returns>
		/// 値 条件 負数 x が y より小さい。 ゼロ x が y と等しい。 正数 x が y より大きい。
		/// </returns>
		public virtual Int32 Compare(Object x, Object y)
		{
			// The casts throw InvalidCastException when the objects are not T.
			return _comparer.Compare((T)x, (T)y);
		}

		#endregion

		public override bool Equals(object obj)
		{
			// Two instances are equal only when the comparers they wrap are equal, so two wrappers
			// of the same Comparison delegate compare equal.
			if (obj is KeyComparer<T>) return _comparer.Equals((obj as KeyComparer<T>)._comparer);
			return false;
		}

		public override int GetHashCode()
		{
			return _comparer.GetHashCode();
		}

		/// <summary>
		/// IComparer T インターフェイスを実装した System.Comparison[T] をラップします。
		/// </summary>
		[Serializable]
		public class KeyComparison<T2> : IComparer<T2>, System.Collections.IComparer
		{
			private readonly Comparison<T2> _comparison;

			/// <summary>
			/// 指定した System.Comparison[(Of <(T>)>] (Visual Basic では Delegate) を使用して、
			/// System.KeyComparison&lt;T2&gt; クラスの新しいインスタンスを初期化します。
			/// </summary>
			/// <param name="comparison">比較対象の要素を比較するときに使用する Comparison(Of T)。</param>
			public KeyComparison(Comparison<T2> comparison)
			{
				// No null check: a null comparison fails only when Compare is first called.
				_comparison = comparison;
			}

			/// <summary>
			/// Comparison(Of T) インスタンスを取得します。
			/// </summary>
			public Comparison<T2> Comparison { get { return _comparison; } }

			#region IComparer[T] 関連の実装

			/// <summary>
			/// 2 つのオブジェクトを比較し、一方が他方より小さいか、等しいか、または大きいかを示す値を返します。
			/// </summary>
			/// <param name="x">比較する最初のオブジェクト。</param>
			/// <param name="y">比較する 2 番目のオブジェクト。</param>
			/// <returns>
			/// 値 条件 負数 x が y より小さい。 ゼロ x が y と等しい。 正数 x が y より大きい。
			/// </returns>
			public Int32 Compare(T2 x, T2 y)
			{
				return _comparison(x, y);
			}

			/// <summary>
			/// 2 つのオブジェクトを比較し、一方が他方より小さいか、等しいか、または大きいかを示す値を返します。
			/// </summary>
			/// <param name="x">比較する最初のオブジェクト。</param>
			/// <param name="y">比較する 2 番目のオブジェクト。</param>
			/// <returns>
			/// 値 条件 負数 x が y より小さい。 ゼロ x が y と等しい。 正数 x が y より大きい。
			/// </returns>
			public virtual Int32 Compare(Object x, Object y)
			{
				return _comparison((T2)x, (T2)y);
			}

			#endregion

			public override bool Equals(object obj)
			{
				if (obj is KeyComparer<T>.KeyComparison<T2>)
					return _comparison.Equals((obj as KeyComparer<T>.KeyComparison<T2>)._comparison);
				return false;
			}

			public override int GetHashCode()
			{
				return _comparison.GetHashCode();
			}
		}
	}
}
