using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Threading;
using System.Net;
using System.ComponentModel;
using NicoNico.API.Request;

namespace NicoNico.API
{
	/// <summary>
	/// Base for services that issue HTTP requests. It owns one SessionInfo shared by every request
	/// it creates, plus a table of running tasks keyed by task id.
	/// </summary>
	public abstract class VideoService : IDisposable
	{
		protected SessionInfo _sessionInfo;
		private HybridDictionary _userStateToLifetime;
		private int _nextTaskId;

		public VideoService()
		{
			InitializeComponent();
		}

		~VideoService()
		{
			Dispose();
		}

		public virtual void Dispose()
		{
			// 破棄状態に移行
			_sessionInfo = null;
			_userStateToLifetime = null;
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// 通信サービスの破棄状態を取得します。
		/// </summary>
		[Browsable(false)]
		protected virtual Boolean Disposed
		{
			// Dispose clears _sessionInfo, so a null here is the disposed marker; the property
			// getters and setters will throw once this is true.
			get { return _sessionInfo == null; }
		}

		#region Getter/Setter

		/// <summary>
		/// ニコニコ動画APIとのHttp通信で使用するWebProxyクラスを取得・設定します。
		/// </summary>
		public WebProxy WebProxy
		{
			get { return _sessionInfo.WebProxy; }
			set { _sessionInfo.WebProxy = value; }
		}

		/// <summary>
		/// ニコニコ動画APIとのHttp通信の際に使用するタイムアウト値を取得・設定します。
		/// </summary>
		public Int32 Timeout
		{
			// The default set in InitializeComponent is 60 * 1000 = 60000 ms, one minute.
			get { return _sessionInfo.Timeout; }
			set { _sessionInfo.Timeout = value; }
		}

		/// <summary>
		/// ニコニコ動画APIとのHttp通信の際に使用するEncodingを取得・設定します。
		/// </summary>
		public Encoding Encoding
		{
			get { return _sessionInfo.Encoder; }
			set { _sessionInfo.Encoder = value; }
		}

		/// <summary>
		/// ニコニコ動画APIとのHttp通信の際に使用するCookie情報を取得・設定します。
		/// </summary>
		public CookieContainer Cookie
		{
			get { return _sessionInfo.Cookies; }
			set { _sessionInfo.Cookies = value; }
		}

		#endregion

		#region 初期化

		/// <summary>
		/// 初期化メソッド。
		/// </summary>
		protected void InitializeComponent()
		{
			_sessionInfo = new SessionInfo();
			_sessionInfo.WebProxy = null;
			_sessionInfo.Timeout = 60 * 1000;
			_sessionInfo.Encoder = Encoding.GetEncoding("UTF-8");
			_sessionInfo.Cookies = new System.Net.CookieContainer();
			
			_userStateToLifetime = new HybridDictionary();
			_nextTaskId = 1;
		}

		#endregion

		/// <summary>
		/// 指定されたタスクをキャンセル依頼をキューに登録します。
		/// </summary>
		/// <param name="taskId">キャンセルを依頼するタスクの識別子</param>
		public void CancelAsync(Int32 taskId)
		{
			// Only a registered id is cancelled; an unknown or already removed id does nothing.
			lock (_userStateToLifetime.SyncRoot)
			{
				if (_userStateToLifetime.Contains(taskId))
				{
					AsyncHttpRequest task =
						_userStateToLifetime[taskId] as AsyncHttpRequest;
					// The cast uses "as", so a registered value that is not an AsyncHttpRequest
					// would throw here.
					task.Cancel();
				}
			}
		}

		protected virtual void OnAsyncCompleted(
			NicoNico.API.Request.AsyncHttpRequest sender,
			AsyncCompletedEventArgs args)
		{
			// Runs when a request reports completion, cancelled or not, and takes it out of the
			// table.
			RemoveAsyncOperation(sender);
		}

		#region private Method

		/// <summary>
		/// ExtensionMethodを実装できる型なので、ヘルパーメソッドを汚染しやすい。
		/// 必ずprotected属性にすることを厳守してください。
		/// </summary>
		#region protected Method

		/// <summary>
		/// | need Lock |
		/// ユニークなタスク識別子を発行します。
		/// </summary>
		/// <returns>発行されたタスク識別子</returns>
		protected Int32 NewTaskId()
		{
			// Not thread-safe by itself: callers must hold the lock, or two tasks can receive the
			// same id. Ids start at 1 because 0 means "no completion notice" in AsyncHttpRequest.
			return _nextTaskId++;
		}

		/// <summary>
		/// | need Lock |
		/// タスク要求を登録します。
		/// </summary>
		/// <param name="task">追加する非同期タスク</param>
		/// <exception cref="System.ArgumentException">
		/// 指定されたキーが既に登録されている場合。
		/// </exception>
		protected void AddAsyncOperation(
			AsyncHttpRequest task)
		{
			lock (_userStateToLifetime.SyncRoot)
			{
				// Duplicate ids are rejected rather than overwritten, so a running task cannot
				// lose its cancel entry.
				if (_userStateToLifetime.Contains(task.TaskId))
					throw new ArgumentException();
				_userStateToLifetime[task.TaskId] = task;
			}
		}

		/// <summary>
		/// | need Lock |
		/// タスク要求を登録から削除します。
		/// </summary>
		/// <param name="task">登録を削除する非同期タスク</param>
		protected void RemoveAsyncOperation(
			AsyncHttpRequest task)
		{
			// A cancelled task is removed as well; a later CancelAsync with its id does nothing.
			lock (_userStateToLifetime.SyncRoot)
			{
				_userStateToLifetime.Remove(task.TaskId);
			}
		}

		#endregion

		#endregion
	}
}
