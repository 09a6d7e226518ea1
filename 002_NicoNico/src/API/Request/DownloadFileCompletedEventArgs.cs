using System;
using System.ComponentModel;
using NicoNico.Exceptions;

namespace NicoNico.API.Request {
	/// <summary>
	/// DownloadFile(WebResponse)メソッド呼び出しが完了したときに発生するイベントのデータ。
	/// </summary>
	public class DownloadFileCompletedEventArgs : AsyncCompletedEventArgs {
		/// <summary>
		/// ダウンロード処理の応答
		/// </summary>
		protected DownloadFileResponse _response;

		/// <summary>
		/// イベントデータクラスのインスタンスを初期化する
		/// </summary>
		/// <param name="response">ダウンロード処理の応答</param>
		/// <param name="error">非同期操作の実行中に発生したエラーに関する情報</param>
		/// <param name="cancelled">非同期操作を取り消したかどうかを示す値</param>
		/// <param name="taskId">非同期処理を識別する数値</param>
		public DownloadFileCompletedEventArgs(DownloadFileResponse response, Exception error, bool cancelled, int taskId)
			: base(error, cancelled, taskId) {
			_response = response;
		}

		/// <summary>
		/// 非同期処理が終わった結果
		/// </summary>
		public DownloadFileResponse Response {
			get {
				// Reading Response rethrows the stored error, or throws if the operation was
				// cancelled, so callers must check Error or Cancelled first.
				RaiseExceptionIfNecessary();
				return _response;
			}
		}
	}
}
