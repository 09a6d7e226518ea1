/*
 * Gathers the exception throws used across the library into small static methods, each of which
 * throws rather than returning. The overloads taking an enum forward its name to the string
 * overloads. The overloads taking an index look up the parameter name from the calling method's
 * signature through the stack. Callers still need their own control flow after a call, since the
 * compiler does not know these methods never return.
 */
using System;
using System.Collections.Generic;
using NicoNico.Exceptions;
using System.Diagnostics;

namespace NicoNico
{
	/// <summary>
	/// 例外を送出するヘルパー。
	/// 注意：このメソッドは非公開向けです。利用の際は認識ください。
	/// </summary>
	internal static class ThrowHelper
	{
		/// <summary>
		/// 例外を送出する引数の名前。
		/// </summary>
		internal enum ExceptionArgument
		{
			/// <summary>
			/// Each member's name becomes the reported parameter name through ToString, so
			/// ExceptionArgument.array reports "array".
			/// </summary>
			array,
			capacity,
			dictionary,
			index,
			key,
			value,
		}

		/// <summary>
		/// 引数がnull参照の場合にスローする例外。
		/// </summary>
		internal static void ArgumentNullException(ExceptionArgument argument)
		{
			// Forwards the enum name to the String overload, which does the throw.
			ArgumentNullException(argument.ToString());
		}

		/// <summary>
		/// 値が有効化未定義の場合にスローする例外。
		/// </summary>
		internal static void ArgumentOutOfRangeException(ExceptionArgument argument)
		{
			ArgumentOutOfRangeException(argument.ToString());
		}

		/// <summary>
		/// コレクションの長さが一定よりも満たない場合にスローする例外。
		/// </summary>
		internal static void ArgumentSmallOfSizeException(ExceptionArgument argument)
		{
			ArgumentSmallOfSizeException(argument.ToString());
		}

		/// <summary>
		/// 引数の型が不正な場合にスローする例外。
		/// </summary>
		internal static void ArgumentInvalidTypeException(ExceptionArgument argument)
		{
			ArgumentInvalidTypeException(argument.ToString());
		}

		/// <summary>
		/// 操作がサポートされていない場合にスローされる例外。
		/// </summary>
		internal static void NotSupportedException()
		{
			// Takes no argument, so no parameter name is attached.
			throw new System.NotSupportedException();
		}

		/// <summary>
		/// 関連する初期化を行わずにオブジェクトを使用する場合に呼び出されます。
		/// </summary>
		internal static void InvalidOperationException()
		{
			throw new System.InvalidOperationException();
		}

		/// <summary>
		/// 指定したキーが見つからない場合にスローする例外。
		/// </summary>
		internal static void KeyNotFoundException()
		{
			throw new System.Collections.Generic.KeyNotFoundException();
		}

		/// <summary>
		/// 指定した引数が既に存在する場合にスローする例外。
		/// </summary>
		internal static void KeyConflictException()
		{
			// Raises the library's own KeyConflictException with no message.
			throw new KeyConflictException();
		}

		/// <summary>
		/// 引数が未定義の場合にスローする例外。
		/// </summary>
		internal static void ArgumentException(Int32 index)
		{
			// The message is empty; only the parameter name resolved from the caller identifies
			// the problem.
			throw new ArgumentException(String.Empty, GetParameterName(index));
		}

		/// <summary>
		/// 引数が未定義の場合にスローする例外。
		/// </summary>
		internal static void ArgumentException(String name)
		{
			throw new ArgumentException(String.Empty, name);
		}

		/// <summary>
		/// 引数がnull参照の場合にスローする例外。
		/// </summary>
		internal static void ArgumentNullException(Int32 index)
		{
			// For example, the AsyncHttpRequest constructor calls this with 2, which resolves to
			// its third parameter, callback.
			throw new ArgumentNullException(GetParameterName(index));
		}

		/// <summary>
		/// 引数がnull参照の場合にスローする例外。
		/// </summary>
		internal static void ArgumentNullException(String name)
		{
			throw new ArgumentNullException(name);
		}

		/// <summary>
		/// 値が有効化未定義の場合にスローする例外。
		/// </summary>
		internal static void ArgumentOutOfRangeException(Int32 index)
		{
			throw new ArgumentOutOfRangeException(GetParameterName(index));
		}

		/// <summary>
		/// 値が有効化未定義の場合にスローする例外。
		/// </summary>
		internal static void ArgumentOutOfRangeException(String name)
		{
			throw new ArgumentOutOfRangeException(name);
		}

		/// <summary>
		/// コレクションの長さが一定よりも満たない場合にスローする例外。
		/// </summary>
		internal static void ArgumentSmallOfSizeException(Int32 index)
		{
			// Index form of the size check; the name comes from the caller's signature as in the
			// other index overloads.
			throw new ArgumentSmallOfSizeException(GetParameterName(index));
		}

		/// <summary>
		/// コレクションの長さが一定よりも満たない場合にスローする例外。
		/// </summary>
		internal static void ArgumentSmallOfSizeException(String name)
		{
			throw new ArgumentSmallOfSizeException(name);
		}

		/// <summary>
		/// 引数の型が不正な場合にスローする例外。
		/// </summary>
		internal static void ArgumentInvalidTypeException(Int32 index)
		{
			throw new ArgumentInvalidTypeException(GetParameterName(index));
		}

		/// <summary>
		/// 引数の型が不正な場合にスローする例外。
		/// </summary>
		internal static void ArgumentInvalidTypeException(String name)
		{
			throw new ArgumentInvalidTypeException(name);
		}

		/// <summary>
		/// 引数名を返します。
		/// </summary>
		private static String GetParameterName(Int32 index)
		{
			// Frame 0 is this method and frame 1 is the helper, so frame 2 is the method that
			// called the helper. The index is zero-based into that method's parameters; an index
			// past its last parameter throws IndexOutOfRangeException instead of the intended
			// exception.
			return new StackFrame(2).GetMethod().GetParameters()[index].Name;
		}
	}
}
