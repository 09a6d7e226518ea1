/*
 * Fetches a video's thumbnail information with a GET request to the URL built from
 * NicoUrl.ThumbnailInfo and the video id. It deserializes the XML reply and keeps its first thumb
 * entry in _dataSet, with the length and tags converted. GetResponse runs the worker on the
 * calling thread. BeginGetResponse runs it on a pool thread through ThreadStart, which reports
 * completion first through the base class and then through ThumbnailInfoCompleted, posted to the
 * AsyncOperation's context. A base Cancel ends the wait early and aborts the request.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Threading;
using System.IO;
using System.Xml.Serialization;

namespace NicoNico.API.Request
{
	/// <summary>
	/// ビデオ情報サムネイル情報Http通信を行う処理を抽象化したクラスです。
	/// </summary>
	public class ThumbnailInfoRequest : AsyncHttpRequest
	{
		/// <summary>
		/// 非同期Http API アクセスが完了したときに発生するイベントハンドラを表します。
		/// </summary>
		/// <param name="sender">イベントを発生させたオブジェクト。</param>
		/// <param name="e">完了通知イベント引数。</param>
		public delegate void ThumbnailInfoCompletedEventHandler(
			ThumbnailInfoRequest sender, ThumbnailInfoCompletedEventArgs e);

		/// <summary>
		/// Shaped like ThreadStart so BeginInvoke can run it on a pool thread.
		/// </summary>
		private delegate void ThumbnailInfoWorkerEventHandler(String videoId);

		/// <summary>
		/// Assigned only after a response is parsed; a cancelled or failed call leaves its previous
		/// value.
		/// </summary>
		protected ThumbnailInfoDataSet _dataSet;

		/// <summary>
		/// 非同期でThumbnailInfoAccessが完了した際に呼び出される完了通知です。
		/// </summary>
		protected event ThumbnailInfoCompletedEventHandler ThumbnailInfoCompleted;

		/// <summary>
		/// 非同期Httpアクセス処理を開始します。
		/// </summary>
		/// <param name="taskId">非同期アクセスを一意に識別する識別子。</param>
		/// <param name="sessionInfo">非同期アクセスで使用する通信情報。</param>
		public ThumbnailInfoRequest(Int32 taskId, SessionInfo sessionInfo)
			: this(taskId, sessionInfo, null)
		{
		}

		/// <summary>
		/// 非同期Httpアクセス処理を開始します。
		/// </summary>
		/// <param name="taskId">非同期アクセスを一意に識別する識別子。</param>
		/// <param name="sessionInfo">非同期アクセスで使用する通信情報。</param>
		/// <param name="callback">
		/// 非同期アクセス完了通知のコールバック。
		/// </param>
		public ThumbnailInfoRequest(
			Int32 taskId,
			SessionInfo sessionInfo,
			AsyncHttpRequest.AsyncCompletedEventHandler callback)
			: base(taskId, sessionInfo, callback)
		{
		}

		/// <summary>
		/// サムネイルデータセットを取得します。
		/// </summary>
		public ThumbnailInfoResponse GetResponse(String videoId)
		{
			// Clears a signal left by an earlier Cancel so the worker waits for the response.
			_waitHandle.Reset();
			ThumbnailInfoWorker(videoId);
			return new ThumbnailInfoResponse(_dataSet);
		}

		/// <summary>
		/// 非同期サムネイルデータセットの取得を開始します。
		/// </summary>
		public void BeginGetResponse(String videoId, ThumbnailInfoCompletedEventHandler callback)
		{
			// ThreadEnd clears the event after one raise, so each call registers its handler
			// afresh.
			ThumbnailInfoCompleted += callback;
			_waitHandle.Reset();

			ThumbnailInfoWorkerEventHandler worker = new ThumbnailInfoWorkerEventHandler(ThreadStart);
			worker.BeginInvoke(videoId, null, null);
		}

		/// <summary>
		/// 非同期通信からデータセットを取得します。
		/// </summary>
		/// <returns></returns>
		public ThumbnailInfoResponse EndGetResponse()
		{
			// 検証
			if (_canceled) ThrowHelper.InvalidOperationException();

			// Does not wait for the worker; it wraps _dataSet as it is at the moment of the call.
			return new ThumbnailInfoResponse(_dataSet);
		}

		#region protected 非同期関連のメソッド

		protected void ThreadStart(String videoId)
		{
			try
			{
				ThumbnailInfoWorker(videoId);
			}
			catch (Exception ex)
			{
				// Kept for the event args and the base Error property; the worker thread does not
				// see it rethrown.
				_exception = ex;
			}
			finally
			{
				// The finally block reports every started call once, whether it succeeded, failed
				// or was cancelled.
				ThumbnailInfoResponse response =
					new ThumbnailInfoResponse(_dataSet);
				ThumbnailInfoCompletedEventArgs args =
					new ThumbnailInfoCompletedEventArgs(
						response, _exception, _canceled, _taskId);

				// Base completion, which closes the wait handle and runs the base callback,
				// happens on the worker thread before ThreadEnd is posted.
				OnAsyncCompleted(args);
				_asyncOp.PostOperationCompleted(
					new SendOrPostCallback(ThreadEnd), args);
			}
		}

		protected void ThreadEnd(Object operationState)
		{
			if (ThumbnailInfoCompleted != null)
			{
				// The as cast only yields null for other args types; ThreadStart always posts
				// ThumbnailInfoCompletedEventArgs.
				ThumbnailInfoCompleted(this,
					operationState as ThumbnailInfoCompletedEventArgs);

				// Delegate Object を Dispose 状態にする
				ThumbnailInfoCompleted = null;
			}
		}

		/// <summary>
		/// 非同期アクセスワーカー。
		/// </summary>
		/// <param name="videoId">アクセスする動画ID。</param>
		protected void ThumbnailInfoWorker(String videoId)
		{
			// The video id fills the {0} slot of the URL format.
			String url = String.Format(
				NicoUrl.ThumbnailInfo, videoId);
			HttpWebRequest req = CreateHttpGetRequest(url, NicoUrl.ThumbnailInfoReferer);

			IAsyncResult ar = req.BeginGetResponse(null, req);

			// Wakes on either Cancel or the arrival of the response.
			WaitHandle.WaitAny(new WaitHandle[] { _waitHandle, ar.AsyncWaitHandle });

			CloseWaitHandle(ar);

			// 既に処理を終了しているか確認
			if (ar.IsCompleted)
			{
				// An error status throws WebException here, which ThreadStart stores.
				HttpWebResponse webRes = (HttpWebResponse)req.EndGetResponse(ar);
				_dataSet = GetThumbnailInfoResult(webRes);
			}
			else req.Abort();
		}

		#endregion

		private ThumbnailInfoDataSet GetThumbnailInfoResult(HttpWebResponse webRes)
		{
			ThumbnailInfoDataSet dataSet;

			// The reply is decoded with the session encoder and then re-encoded as UTF-8 bytes for
			// the deserializer.
			String xml = GetResponseText(webRes);
			XmlSerializer xr = new XmlSerializer(typeof(ThumbnailDataSet),
				new XmlRootAttribute("nicovideo_thumb_response"));
			MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(xml));
			ThumbnailDataSet res = xr.Deserialize(stream) as ThumbnailDataSet;
			// Only the first thumb element is used; an empty or missing array throws here.
			dataSet = res.Thumb[0];

			// "m:s" gives minutes and seconds: "3:25" is 3 min 25 s, and "65:02" is 1 h 5 min 2 s.
			String[] length = dataSet._Length.Split(':');
			// Int32.Parse throws on a non-numeric part, and a value without ':' has no length[1].
			dataSet.Length = new TimeSpan(0, Int32.Parse(length[0]), Int32.Parse(length[1]));

			// Copies the raw tag array into the public list, with its capacity preset to the tag
			// count.
			dataSet.Tags = new List<String>(dataSet._Tags.Length);
			for (Int32 i = 0; i < dataSet._Tags.Length; i++)
			{
				dataSet.Tags.Add(dataSet._Tags[i]);
			}
			return dataSet;
		}
	}
}
