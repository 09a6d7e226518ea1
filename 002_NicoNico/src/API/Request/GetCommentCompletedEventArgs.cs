using System;
using System.ComponentModel;

namespace NicoNico.API.Request
{
	/// <summary>
	/// コメント要求の結果を通知します。
	/// </summary>
	public class GetCommentCompletedEventArgs : AsyncCompletedEventArgs
	{
		/// <summary>
		/// Completion arguments for a comment request, carrying the task id as the user state.
		/// </summary>
		protected GetCommentResponse _response;

		/// <summary>
		/// ニコニコ動画単一動画の詳しい情報を取得を行うためのコメントの呼び出し結果を扱う、
		/// GetCommentCompletedEventArgsクラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="response">保持する値。</param>
		/// <param name="error">任意のエラー条件を示すオプションのイベント。</param>
		/// <param name="cancelled">非同期操作がキャンセルされたかどうかを示す値。</param>
		/// <param name="taskId">タスク識別子。</param>
		public GetCommentCompletedEventArgs(
			GetCommentResponse response, Exception error,
			Boolean cancelled, Int32 taskId)
			: base(error, cancelled, taskId)
		{
			_response = response;
		}

		/// <summary>
		/// 操作を行った結果を取得します。
		/// </summary>
		public GetCommentResponse Response
		{
			get
			{
				// Throws the stored error, or InvalidOperationException when cancelled, before the
				// response can be read.
				RaiseExceptionIfNecessary();
				return _response;
			}
		}
	}
}
