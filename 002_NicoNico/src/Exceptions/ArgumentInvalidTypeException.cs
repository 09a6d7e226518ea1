using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace NicoNico.Exceptions {
	/// <summary>
	/// 指定された引数のデータ型はサポートされていないことを表す例外
	/// </summary>
	[Serializable()]
	public class ArgumentInvalidTypeException : ArgumentException {
		// 初期メッセージ
		private const string DefaultMessage = "指定された引数のデータ型はサポートされていません。";
		#region コンストラクタ

		/// <summary>
		/// ArgumentInvalidTypeException クラスのインスタンスを初期化します。
		/// </summary>
		public ArgumentInvalidTypeException()
			: base(DefaultMessage) {
		}

		/// <summary>
		/// 引数の名前を指定して、ArgumentInvalidTypeException クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="paramName">例外をスローした引数の名前。</param>
		public ArgumentInvalidTypeException(string paramName)
			: base(DefaultMessage, paramName) {
		}

		/// <summary>
		/// 指定したエラー メッセージと、この例外の原因となった例外を参照する参照を使用して、
		/// NicoNico.Exceptions.ArgumentInvalidTypeException クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="message">エラーを説明するメッセージ</param>
		/// <param name="innerException">現在の例外の原因である例外。innerException パラメータが null 参照でない場合は、
		/// 現在の例外は、内部例外を処理中に発生しました。</param>
		public ArgumentInvalidTypeException(String message, Exception innerException)
			: base(message, innerException) {
		}


		/// <summary>
		/// 指定したエラー メッセージと例外をスローした引数の名前を使用して、
		/// NicoNico.Exceptions.ArgumentInvalidTypeException クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="message">エラーを説明するメッセージ</param>
		/// <param name="paramName">例外をスローした引数の名前。</param>
		public ArgumentInvalidTypeException(String message, String paramName)
			: base(message, paramName) {
		}


		/// <summary>
		/// 指定したエラー メッセージ、引数名、およびこの例外の原因となった内部例外への参照を使用して、
		/// NicoNico.Exceptions.ArgumentInvalidTypeException クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="message">エラーを説明するメッセージ</param>
		/// <param name="paramName">例外をスローした引数の名前。</param>
		/// <param name="innerException">現在の例外の原因である例外。innerException パラメータが null 参照でない場合は、
		/// 現在の例外は、内部例外を処理中に発生しました。</param>
		public ArgumentInvalidTypeException(String message, String paramName, Exception innerException)
			: base(message, paramName, innerException) {
		}


		/// <summary>
		/// シリアル化したデータを使用して、ArgumentInvalidTypeException クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="info">
		/// スローされる例外に関するシリアル化済みオブジェクト データが入っている SerializationInfo。
		/// </param>
		/// <param name="context">
		/// 転送元または転送先に関する文脈情報を含む StreamingContext。
		/// </param>
		/// <exception cref="System.Runtime.Serialization.SerializationException">
		/// 例外をデシリアライズできませんでした。
		/// </exception>
		protected ArgumentInvalidTypeException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}
		#endregion
	}
}
