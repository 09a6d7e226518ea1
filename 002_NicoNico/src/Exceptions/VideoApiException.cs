using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace NicoNico.Exceptions
{
	/// <summary>
	/// アプリケーション内のすべてのニコニコ動画API例外の基本クラスを表す。
	/// </summary>
	public abstract class VideoApiException : ApplicationException
	{
		/// <summary>
		/// VideoApiException クラスの新しいインスタンスを初期化します。
		/// </summary>
		public VideoApiException() : base() { }

		/// <summary>
		/// VideoApiException クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="message">エラーの説明。</param>
		public VideoApiException(String message) : base(message) { }

		/// <summary>
		/// VideoApiException クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="message">エラーの説明。</param>
		/// <param name="innerException">現在の例外の原因である内部例外への参照。</param>
		public VideoApiException(String message, Exception innerException)
			: base(message, innerException) { }

		/// <summary>
		/// VideoApiException クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="info">SerializationException 情報を保持している SerializationInfo。</param>
		/// <param name="context">送信元または送信先に関するコンテキスト情報。</param>
		protected VideoApiException(SerializationInfo info, StreamingContext context)
			: base(info, context) { }

		/// <summary>
		/// 現在の例外を記述するメッセージを取得します。
		/// </summary>
		public override String Message { get { return base.Message; } }

		/// <summary>
		/// SerializationInfo に、SerializationException のシリアル化に必要なデータを設定します。
		/// </summary>
		/// <param name="info">
		/// シリアル化するターゲット オブジェクトについての情報を保持している SerializationInfo。
		/// </param>
		/// <param name="context">送信元または送信先に関するコンテキスト情報。</param>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Adds no fields of its own; only the base exception data is serialized.
			base.GetObjectData(info, context);
		}
	}
}
