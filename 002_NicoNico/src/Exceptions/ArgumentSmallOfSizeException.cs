using System;
using System.Runtime.Serialization;

namespace NicoNico.Exceptions {
	/// <summary>
	/// 指定された引数のコレクションの長さが足りないことを表す例外
	/// </summary>
	[Serializable()]
	public class ArgumentSmallOfSizeException : ArgumentException {
		// 初期メッセージ
		private const string DefaultMessage = "指定された引数のコレクションの長さが足りません。";
		#region コンストラクタ

		/// <summary>
		/// 引数の名前を指定して、ArgumentSmallOfSizeException クラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="paramName">例外をスローした引数の名前。</param>
		public ArgumentSmallOfSizeException(string paramName)
			: base(DefaultMessage, paramName) {
		}

		/// <summary>
		/// シリアル化したデータを使用して、ArgumentSmallOfSizeException クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name="info">
		/// スローされる例外に関するシリアル化済みオブジェクト データが入っている SerializationInfo。
		/// </param>
		/// <param name="context">
		/// 転送元または転送先に関する文脈情報を含む StreamingContext。
		/// </param>
		protected ArgumentSmallOfSizeException(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}
		#endregion
	}
}
