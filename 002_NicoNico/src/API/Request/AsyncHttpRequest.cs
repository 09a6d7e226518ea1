using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.ComponentModel;
using System.IO;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Web;

namespace NicoNico.API.Request
{
	/// <summary>
	/// 非同期Httpアクセスを実現する際に使用する基本クラスです。
	/// </summary>
	public abstract class AsyncHttpRequest
	{
		/// <summary>
		/// Base class for one HTTP exchange that can run on the calling thread or in the
		/// background. One instance carries one wait handle and one AsyncOperation, so it is meant
		/// for a single call.
		/// </summary>
		protected readonly object _syncObject;
		protected SessionInfo _sessionInfo;
		protected AutoResetEvent _waitHandle;
		protected AsyncOperation _asyncOp;
		protected Exception _exception;

		/// <summary>
		/// Volatile because these flags are written on the worker thread and read by callers on
		/// other threads.
		/// </summary>
		protected volatile Int32 _taskId;
		protected volatile Boolean _completed;
		protected volatile Boolean _canceled;

		/// <summary>
		/// 非同期で Http アクセスが完了した際に呼び出される完了通知です。
		/// </summary>
		/// <param name="sender">送信元。</param>
		/// <param name="args">イベント引数。</param>
		public delegate void AsyncCompletedEventHandler(
			AsyncHttpRequest sender, AsyncCompletedEventArgs args);

		/// <summary>
		/// 非同期 Http アクセス完了通知を受け取るメソッドを登録します。
		/// </summary>
		private event AsyncCompletedEventHandler AsyncCompleted;

		/// <summary>
		/// 非同期Httpアクセス処理を開始します。
		/// </summary>
		/// <param name="taskId">非同期アクセスを一意に識別する識別子。</param>
		/// <param name="sessionInfo">非同期アクセスで使用する通信情報。</param>
		public AsyncHttpRequest(Int32 taskId, SessionInfo sessionInfo)
			: this(taskId, sessionInfo, null)
		{
		}

		/// <summary>
		/// 非同期Httpアクセス処理を開始します。
		/// </summary>
		/// <param name="taskId">非同期アクセスを一意に識別する識別子。</param>
		/// <param name="sessionInfo">非同期アクセスで使用する通信情報。</param>
		/// <param name="callback">非同期アクセス完了通知のコールバック。</param>
		public AsyncHttpRequest(
			Int32 taskId,
			SessionInfo sessionInfo,
			AsyncCompletedEventHandler callback)
		{
			// 引数が null 参照かを厳しく見極める
			if (taskId != 0 && callback == null) ThrowHelper.ArgumentNullException(2);

			// taskId 0 means no completion notice: no AsyncOperation is created and a null
			// callback is allowed. Any other id needs a callback or the check above throws.
			_syncObject = new Object();
			_sessionInfo = sessionInfo;
			_waitHandle = new AutoResetEvent(false);

			// taskId が ゼロは 完了通知を無視する指定。
			if (taskId != 0)
				_asyncOp = AsyncOperationManager.CreateOperation(taskId);
			_exception = null;

			_taskId = taskId;
			_completed = false;
			_canceled = false;

			// コールバックの登録
			AsyncCompleted += callback;

			// Marked Conditional("DEBUG"), so this call disappears in release builds.
			InitializeDebug();
		}

		/// <summary>
		/// 非同期アクセスを識別するタスク識別子を取得します。
		/// </summary>
		public Int32 TaskId { get { return _taskId; } }

		/// <summary>
		/// キャンセル状態を取得します。
		/// This property provides access to the boolean value when @this asynchronous operation was canceled.
		/// </summary>
		public Boolean Cancelled { get { return _canceled; } }

		/// <summary>
		/// 完了状態を取得します。
		/// This property provides access to the boolean value when @this asynchronous operation completed its task.
		/// </summary>
		public virtual Boolean IsCompleted { get { return _completed; } }

		/// <summary>
		/// 例外情報を取得します。
		/// </summary>
		public Exception Error
		{
			// Error may be read only after completion, otherwise InvalidOperationException is
			// thrown.
			get
			{
				// 検証
				if (!_completed)
					ThrowHelper.InvalidOperationException();

				return _exception;
			}
		}

		/// <summary>
		/// | need Lock |
		/// 非同期アクセスのキャンセル指示を行います。
		/// </summary>
		public virtual void Cancel()
		{
			// Setting the event wakes the worker's WaitAny, which then returns without reading a
			// response.
			lock (_waitHandle)
			{
				// キャンセル
				_canceled = true;
				_waitHandle.Set();
			}
		}

		/// <summary>
		/// シグナルを受け取るか、指定した時間が経過するまで現在のスレッドをブロックします。
		/// </summary>
		/// <returns>指定した時間内にシグナルを受け取った場合は true。それ以外の場合は false。</returns>
		public Boolean WaitOne()
		{
			return _waitHandle.WaitOne();
		}

		/// <summary>
		/// シグナルを受け取るか、指定した時間が経過するまで現在のスレッドをブロックします。
		/// </summary>
		/// <returns>指定した時間内にシグナルを受け取った場合は true。それ以外の場合は false。</returns>
		public Boolean WaitOne(Int32 millisecondsTimeout, Boolean exitContext)
		{
			return _waitHandle.WaitOne(millisecondsTimeout, exitContext);
		}

		/// <summary>
		/// シグナルを受け取るか、指定した時間が経過するまで現在のスレッドをブロックします。
		/// </summary>
		/// <returns>指定した時間内にシグナルを受け取った場合は true。それ以外の場合は false。</returns>
		public Boolean WaitOne(TimeSpan timeout, Boolean exitContext)
		{
			return _waitHandle.WaitOne(timeout, exitContext);
		}

		/// <summary>
		/// 続行する非同期操作がないタイミングを通知します。
		/// </summary>
		protected void OnAsyncCompleted(AsyncCompletedEventArgs args)
		{
			// The completed flag is set before the handle is closed and listeners run; WaitOne
			// after this point throws because the handle is closed.
			_completed = true;

			_waitHandle.Close();
			if (AsyncCompleted != null)
				AsyncCompleted(this, args);
		}

		/// <summary>
		/// Closes the wait handle of a response only once it is set: a cancelled request still
		/// sets it when it ends, and Mono fails on a closed handle there.
		/// </summary>
		protected static void CloseWaitHandle(IAsyncResult result)
		{
			if (result.AsyncWaitHandle.WaitOne(0)) result.AsyncWaitHandle.Close();
		}

		/// <summary>
		/// Getリクエスト用の HttpWebRequest を生成します。
		/// </summary>
		/// <param name="url">目的のURL。</param>
		/// <param name="referer">リファラ。</param>
		/// <returns></returns>
		protected HttpWebRequest CreateHttpGetRequest(String url, String referer)
		{
			HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
			req.Referer = referer;
			req.Method = "GET";
			req.CookieContainer = _sessionInfo.Cookies;
			req.Timeout = _sessionInfo.Timeout;
			if (_sessionInfo.WebProxy != null) req.Proxy = _sessionInfo.WebProxy;
			req.Accept = "*/*";
			// With decompression on, the response stream that GetResponseText reads is already
			// decoded text bytes.
			req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
			req.UserAgent = "Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1; SV1; .NET CLR 1.1.4322; .NET CLR 2.0.50727; .NET CLR 3.0.04506.30; .NET CLR 3.0.04506.648; .NET CLR 3.5.21022)";
			req.Headers.Add("Accept-Language", "ja-JP");
			req.Headers.Add("x-flash-version", "9,0,124,0");
			req.KeepAlive = true;
			return req;
		}

		/// <summary>
		/// Postリクエスト用の HttpWebRequest を生成します。
		/// </summary>
		/// <param name="url">目的のURL。</param>
		/// <param name="referer">リファラ。</param>
		/// <param name="param">パラメータ。</param>
		/// <returns></returns>
		protected HttpWebRequest CreateHttpPostRequest(
			String url, String referer, String param)
		{
			HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
			req.Referer = referer;
			req.Method = "POST";
			req.CookieContainer = _sessionInfo.Cookies;
			req.Timeout = _sessionInfo.Timeout;
			if (_sessionInfo.WebProxy != null) req.Proxy = _sessionInfo.WebProxy;
			req.ContentType = "application/x-www-form-urlencoded";
			req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

			// パラメータの送信
			Byte[] buffer = _sessionInfo.Encoder.GetBytes(param);
			req.ContentLength = buffer.Length;
			// GetRequestStream connects and sends the body here, so a network failure throws from
			// this factory method, not from the later response call.
			Stream stream = req.GetRequestStream();
			stream.Write(buffer, 0, buffer.Length);
			stream.Close();

			return req;
		}

		/// <summary>
		/// HttpWebResponseから返答文字列を取得します。
		/// </summary>
		/// <param name="webRes"></param>
		/// <returns>返答文字列。</returns>
		protected String GetResponseText(HttpWebResponse webRes)
		{
			Stream stream = webRes.GetResponseStream();
			StreamReader sr = new StreamReader(stream, _sessionInfo.Encoder);
			String result = sr.ReadToEnd();
			sr.Close();
			stream.Close();
			return result;
		}

		/// <summary>
		/// UrlValuesリストの形式の、クエリストリングを作成します。
		/// </summary>
		/// <param name="values"></param>
		/// <returns></returns>
		protected String CreateUrlValues(Dictionary<String, String> values)
		{
			StringBuilder builder = new StringBuilder();
			foreach (KeyValuePair<String, String> each in values)
			{
				// Keys are appended as they are; only values are URL-encoded. Example: {a:"x y",
				// b:"1"} gives "a=x+y&b=1".
				if (builder.Length > 0) builder.Append("&");
				builder.Append(each.Key + "=" + HttpUtility.UrlEncode(each.Value, _sessionInfo.Encoder));
			}
			return builder.ToString();
		}

		/// <summary>
		/// UrlValuesリストの形式の、文字列を解析します。
		/// </summary>
		/// <param name="url"></param>
		/// <returns></returns>
		protected Dictionary<String, String> ParseUrlValues(String url)
		{
			Dictionary<String, String> dic = new Dictionary<string, string>();
			// Duplicate keys make Dictionary.Add throw. An empty input yields one entry with an
			// empty key.
			String[] values = url.Split('&');
			foreach (String value in values)
			{
				String[] each = value.Split('=');
				if (each.Length == 2)
				{
					dic.Add(each[0], HttpUtility.UrlDecode(each[1]));
				}
				else if (each.Length == 1)
				{
					dic.Add(each[0], String.Empty);
				}
				else
				{
					// A value that itself holds '=' keeps everything after the first '=', e.g.
					// "k=a=b" stores "a=b".
					dic.Add(each[0], HttpUtility.UrlDecode(value.Substring(each[0].Length + 1)));
				}
			}
			return dic;
		}

		#region Debug 用

		/// <summary>
		/// | Debug only |
		/// Debug 設定の初期化。
		/// </summary>
		[Conditional("DEBUG")]
		private void InitializeDebug()
		{
			if (ServicePointManager.ServerCertificateValidationCallback == null)
			{
				// The callback is added only if none is set, so an existing process-wide validator
				// is never replaced.
				ServicePointManager.ServerCertificateValidationCallback +=
					OnRemoteCertificateValidationCallback;
			}
		}

		/// <summary>
		/// | Debug only |
		/// 証明書の検証機能。
		/// </summary>
		private static Boolean OnRemoteCertificateValidationCallback(
			Object sender, X509Certificate certificate,
			X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
		{
			return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
		}

		#endregion
	}
}
