/*
 * Fetches a video's comments by POSTing an XML thread packet to the video's message server and
 * keeping the reply text in _dataSet. GetResponse runs the worker on the calling thread.
 * BeginGetResponse runs it on a delegate pool thread through ThreadStart. ThreadStart records any
 * exception, finishes the base completion on that thread, then posts ThreadEnd through the
 * AsyncOperation to raise GetCommentCompleted. Cancel from the base class sets _waitHandle, which
 * ends the worker's wait early and makes it abort the request.
 */
using System;
using System.Net;
using System.ComponentModel;
using System.Threading;

namespace NicoNico.API.Request
{
	/// <summary>
	/// 非同期コメント取得要求を扱うクラスです。
	/// </summary>
	public class GetCommentRequest : AsyncHttpRequest
	{
		/// <summary>
		/// 非同期Http API アクセスが完了したときに発生するイベントハンドラを表します。
		/// </summary>
		/// <param name="sender">イベントを発生させたオブジェクト。</param>
		/// <param name="e">完了通知イベント引数。</param>
		public delegate void GetCommentCompletedEventHandler(
			GetCommentRequest sender, GetCommentCompletedEventArgs e);

		/// <summary>
		/// Its signature matches ThreadStart, so BeginGetResponse can start ThreadStart on a pool
		/// thread through BeginInvoke.
		/// </summary>
		private delegate void GetCommentWorkerEventHandler(
			VideoInfoResponse videoInfo, Int64 when, Int32 resFrom);

		protected GetCommentDataSet _dataSet;

		/// <summary>
		/// 非同期でコメント取得アクセスが完了した際に呼び出される完了通知です。
		/// </summary>
		protected event GetCommentCompletedEventHandler GetCommentCompleted;

		/// <summary>
		/// 非同期通信を開始します。
		/// </summary>
		/// <param name="taskId">
		/// 非同期アクセスを一意に識別する識別子。
		/// 制御する際は、チケットを取得しロック下限界で動作してください。
		/// </param>
		/// <param name="sessionInfo">非同期アクセスで使用する通信情報。</param>
		public GetCommentRequest(Int32 taskId, SessionInfo sessionInfo)
			: this(taskId, sessionInfo, null)
		{
		}

		/// <summary>
		/// 非同期通信を開始します。
		/// </summary>
		/// <param name="taskId">
		/// 非同期アクセスを一意に識別する識別子。
		/// 制御する際は、チケットを取得しロック下限界で動作してください。
		/// </param>
		/// <param name="sessionInfo">非同期アクセスで使用する通信情報。</param>
		/// <param name="callback">
		/// UIスレッドで動作させるための完了通知オブジェクトを受け取る
		/// コールバック。
		/// </param>
		public GetCommentRequest(Int32 taskId, SessionInfo sessionInfo,
			AsyncHttpRequest.AsyncCompletedEventHandler callback)
			: base(taskId, sessionInfo, callback)
		{
			_dataSet = default(GetCommentDataSet);
		}

		/// <summary>
		/// コメント処理を開始します。
		/// </summary>
		/// <param name="videoInfo">アクセスする動画の情報。</param>
		public GetCommentResponse GetResponse(VideoInfoResponse videoInfo, Int64 when, Int32 resFrom)
		{
			// Reset clears a signal left by an earlier Cancel, so the worker's WaitAny waits for
			// the response instead of returning at once.
			_waitHandle.Reset();
			GetCommentWorker(videoInfo, when, resFrom);
			// Wraps whatever the worker stored; after a cancel the Comment field is not assigned
			// by this call.
			return new GetCommentResponse(_dataSet);
		}

		/// <summary>
		/// コメント処理を開始します。
		/// </summary>
		/// <param name="videoInfo">アクセスする動画の情報。</param>
		/// <param name="callback">
		/// コメント取得要求結果通知のコールバック。
		/// </param>
		public void BeginGetResponse(
			VideoInfoResponse videoInfo, Int64 when, Int32 resFrom,
			GetCommentCompletedEventHandler callback)
		{
			// ThreadEnd clears this event after raising it once, so a handler must be registered
			// again on each call.
			GetCommentCompleted += callback;
			_waitHandle.Reset();

			GetCommentWorkerEventHandler worker = new GetCommentWorkerEventHandler(ThreadStart);
			// No callback or state is passed to BeginInvoke; completion is reported only from
			// ThreadStart's finally block.
			worker.BeginInvoke(videoInfo, when, resFrom, null, null);
		}

		/// <summary>
		/// 非同期通信からレスポンスを取得します。
		/// </summary>
		/// <returns></returns>
		public GetCommentResponse EndGetResponse()
		{
			// 検証
			if (_canceled) ThrowHelper.InvalidOperationException();

			// Does not block or check _completed; it reads _dataSet as it stands, so call it only
			// after the completion notice.
			return new GetCommentResponse(_dataSet);
		}

		#region protected 非同期関連のメソッド

		protected void ThreadStart(VideoInfoResponse videoInfo, Int64 when, Int32 resFrom)
		{
			try
			{
				GetCommentWorker(videoInfo, when, resFrom);
			}
			catch (Exception ex)
			{
				// The exception is kept rather than rethrown; it reaches callers through the event
				// args, whose Response getter rethrows it, and through the base Error property.
				_exception = ex;
			}
			finally
			{
				// Runs after success, failure and cancel alike, so every started call produces
				// exactly one completion report.
				GetCommentResponse response = new GetCommentResponse(_dataSet);
				GetCommentCompletedEventArgs args =
					new GetCommentCompletedEventArgs(response, _exception, _canceled, _taskId);

				// OnAsyncCompleted marks completion, closes the base wait handle and raises the
				// base callback on this worker thread. PostOperationCompleted then runs ThreadEnd
				// in the context captured when the AsyncOperation was created.
				OnAsyncCompleted(args);
				_asyncOp.PostOperationCompleted(new SendOrPostCallback(ThreadEnd), args);
			}
		}

		protected void ThreadEnd(Object operationState)
		{
			if (GetCommentCompleted != null)
			{
				GetCommentCompleted(this, operationState as GetCommentCompletedEventArgs);

				// Delegate Object を Dispose 状態にする
				GetCommentCompleted = null;
			}
		}

		/// <summary>
		/// 非同期アクセスワーカー。
		/// </summary>
		/// <param name="videoInfo">アクセスする動画の情報。</param>
		protected void GetCommentWorker(VideoInfoResponse videoInfo, Int64 when, Int32 resFrom)
		{
			_dataSet.SetVideoInfo(videoInfo);
			_dataSet.When = when;
			_dataSet.ResFrom = resFrom;
			_dataSet.WaybackKey = GetWaybackKey(videoInfo.ThreadId);
			String param = CreateGetCommentRequest(
				videoInfo.UserId, videoInfo.ThreadId, when, resFrom, _dataSet.WaybackKey);
			HttpWebRequest req = CreateHttpPostRequest(
				videoInfo.MessageServer, NicoUrl.GetCommentReferer, param);

			// The body was already written in CreateHttpPostRequest, so only the response is
			// awaited here.
			IAsyncResult ar = req.BeginGetResponse(null, req);

			// Returns as soon as Cancel signals _waitHandle or the response arrives, whichever
			// comes first.
			WaitHandle.WaitAny(new WaitHandle[] { _waitHandle, ar.AsyncWaitHandle });

			CloseWaitHandle(ar);

			// 既に処理を終了しているか確認
			if (ar.IsCompleted)
			{
				// EndGetResponse throws WebException for an error status; in the async path
				// ThreadStart catches it.
				HttpWebResponse webRes = (HttpWebResponse)req.EndGetResponse(ar);
				_dataSet.Comment = GetResponseText(webRes);
			}
			else req.Abort();
		}

		#endregion

		public String GetWaybackKey(String threadId)
		{
			return String.Empty;
		}

		public String CreateGetCommentRequest(
			String userId, String threadId, Int64 when, Int32 resFrom, String waybackKey)
		{
			// Slots {1} and {3} carry their own trailing space, so an omitted attribute leaves no
			// double space.
			String request = "<packet><thread click_revision=\"0\" user_id=\"{0}\" {1}res_from=\"{2}\" {3}version=\"20061206\" thread=\"{4}\" /></packet>";

			String whenOpt = String.Empty;
			// A when of zero or less leaves the attribute out entirely.
			if (when > 0)
			{
				whenOpt = "when=\"" + when.ToString() + "\" ";
			}

			if (waybackKey != String.Empty)
			{
				waybackKey = "waybackkey=\"" + waybackKey + "\" ";
			}

			// For example, userId "u", threadId "t", when 0, resFrom 500 and an empty key give
			// <packet><thread click_revision="0" user_id="u" res_from="500" version="20061206"
			// thread="t" /></packet>.
			return String.Format(request, userId, whenOpt, resFrom, waybackKey, threadId);
		}
	}
}
