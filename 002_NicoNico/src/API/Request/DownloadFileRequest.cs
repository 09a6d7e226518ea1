/*
 * Downloads one file by HTTP GET to a local path, either on the caller's thread through
 * GetResponse or on a thread-pool thread through BeginGetResponse, which reports back through
 * completed and throttled progress callbacks. The worker sends the request and waits for either
 * the response or _waitHandle. It then opens the target file and starts a chain of 1024-byte
 * reads, in which each ReadStream callback writes one block and issues the next read. The worker
 * blocks on an event until the chain ends. Byte counts live in a data set guarded by _syncObject,
 * and each response handed out is a snapshot built from it.
 */
using System;
using System.Threading;
using System.Net;
using System.IO;
using System.Diagnostics;

namespace NicoNico.API.Request
{
    /// <summary>
    /// 動画ファイルをダウンロードするリクエストです。
    /// </summary>
    public class DownloadFileRequest : AsyncHttpRequest
    {
        /// <summary>
        /// Set by ReadStream when the read chain ends; it points at a live event only inside the
        /// worker's using block.
        /// </summary>
        protected AutoResetEvent _downloadWait;
        /// <summary>
        /// Holds the URL, path, expected size and bytes received so far; the worker and ReadStream
        /// update it only under _syncObject.
        /// </summary>
        protected DownloadFileDataSet _dataSet;
        protected Stream _stream;
        protected FileStream _file;
        /// <summary>
        /// Reused by every read; only one read is outstanding at a time, because the next BeginRead
        /// starts after the previous block is written.
        /// </summary>
        protected byte[] _buffer;
        /// <summary>
        /// Together with _lastTime and _interval, this throttles progress: an event fires once more
        /// than _interval milliseconds of stopwatch time have passed since _lastTime.
        /// </summary>
        protected Stopwatch _watch;
        protected long _lastTime;
        protected long _interval;

        /// <summary>
        /// ファイルデータをダウンロードする完了時に発生するイベントハンドラです。
        /// </summary>
        protected event DownloadFileCompletedEventHandler DownloadFileCompleted;

        /// <summary>
        /// ファイルデータをダウンロードするたびに発生するイベントハンドラです。
        /// </summary>
        protected event DownloadFileProgressEventHandler DownloadFileProgress;

        /// <summary>
        /// Lets ThreadStart be queued to the thread pool with BeginInvoke.
        /// </summary>
        private delegate void DownloadFileWorkerEventHandler(string url, string path);

        public DownloadFileRequest(int taskId, SessionInfo sessionInfo)
            : this(taskId, sessionInfo, null)
        { }
        public DownloadFileRequest(int taskId, SessionInfo sessionInfo, AsyncCompletedEventHandler callback)
            : base(taskId, sessionInfo, callback)
        {
            this._dataSet = new DownloadFileDataSet();
            this._watch = new Stopwatch();
        }

        /// <summary>
        /// Runs the whole download on the calling thread, so errors reach the caller directly and
        /// no completed event is raised. _waitHandle is reset first so that an earlier signal does
        /// not stop this run at once.
        /// </summary>
        public DownloadFileResponse GetResponse(string url, string path)
        {
            this._waitHandle.Reset();
            this.DownloadFileWorker(url, path);
            return new DownloadFileResponse(this._dataSet);
        }

        /// <summary>
        /// Handlers are added, not replaced; ThreadEnd removes the completed handler after it
        /// fires, but the progress handler stays subscribed. Returns at once, and the download
        /// continues in ThreadStart.
        /// </summary>
        public void BeginGetResponse(string url, string path, DownloadFileCompletedEventHandler completedCallback, DownloadFileProgressEventHandler progressCallback, int interval)
        {
            this.DownloadFileCompleted += completedCallback;
            this.DownloadFileProgress += progressCallback;
            this._interval = interval;
            this._waitHandle.Reset();
            var worker = new DownloadFileWorkerEventHandler(this.ThreadStart);
            worker.BeginInvoke(url, path, null, null);
        }
        /// <summary>
        /// Throws if the request was canceled; otherwise returns a copy of the data set as it
        /// stands, which is partial if the download has not ended.
        /// </summary>
        public DownloadFileResponse EndGetResponse()
        {
            if (this._canceled)
                ThrowHelper.InvalidOperationException();
            return new DownloadFileResponse(this._dataSet);
        }
        /// <summary>
        /// Builds the snapshot under the lock so that Size and Download come from one consistent
        /// state while the read chain updates them; it can be polled during a running download.
        /// </summary>
        public DownloadFileResponse PresentGetResponse()
        {
            lock (this._syncObject)
                return new DownloadFileResponse(this._dataSet);
        }

        /// <summary>
        /// Every failure is caught into _exception, so the finally block always reports completion:
        /// first through OnAsyncCompleted, then by posting ThreadEnd through _asyncOp to the
        /// context that operation was created on.
        /// </summary>
        protected void ThreadStart(string url, string path)
        {
            try
            {
                this.DownloadFileWorker(url, path);
            }
            catch (Exception ex)
            {
                this._exception = ex;
            }
            finally
            {
                DownloadFileResponse response;
                lock (this._syncObject)
                    response = new DownloadFileResponse(this._dataSet);
                var args = new DownloadFileCompletedEventArgs(response, this._exception, this._canceled, this._taskId);
                this.OnAsyncCompleted(args);
                this._asyncOp.PostOperationCompleted(this.ThreadEnd, args);
            }
        }
        /// <summary>
        /// Fires the completed handlers once and then clears them, so a later BeginGetResponse on
        /// this request does not call them again.
        /// </summary>
        protected void ThreadEnd(object operationState)
        {
            if (this.DownloadFileCompleted != null)
            {
                this.DownloadFileCompleted(this, operationState as DownloadFileCompletedEventArgs);
                this.DownloadFileCompleted = null;
            }
        }
        protected void DownloadFileWorker(string url, string path)
        {
            // Start resumes rather than restarts, so on a reused request the elapsed time carries
            // on from the previous run, and _lastTime is compared with that running total.
            _watch.Start();

            lock (_syncObject)
            {
                _dataSet.FileUrl = url;
                _dataSet.FilePath = path;
            }

            // The player's URL goes as the referer.
            var request = base.CreateHttpGetRequest(url, NicoUrl.NicoPlayer);
            // Sent asynchronously so that the wait below can also watch _waitHandle.
            var httpResult = request.BeginGetResponse(null, request);
            WaitHandle.WaitAny(new WaitHandle[] { _waitHandle, httpResult.AsyncWaitHandle });

            // If _waitHandle won the wait, the else branch aborts the request without throwing; no
            // file is created, and the data set holds only the URL and path.
            if (httpResult.IsCompleted)
            {
                // HttpWebRequest raises HTTP error statuses here as WebException.
                var response = (HttpWebResponse)(request.EndGetResponse(httpResult));
                _stream = response.GetResponseStream();
                // FileMode.Create overwrites any existing file; if the file cannot be opened, the
                // response stream is closed before the error propagates.
                try { _file = new FileStream(path, FileMode.Create, FileAccess.Write); }
                catch { _stream.Close(); throw; }
                _buffer = new byte[1024];

                // ContentLength is -1 when the server sends no length, so Size can stay -1 while
                // Download counts up.
                lock (_syncObject)
                    _dataSet.Size = response.ContentLength;

                // ダウンロード
                using (var resetWait = new AutoResetEvent(false))
                {
                    // Waitに登録
                    _downloadWait = resetWait;
                    // If BeginRead fails at once, both streams are closed here, because ReadStream
                    // will never run to close them.
                    try { _stream.BeginRead(_buffer, 0, _buffer.Length, this.ReadStream, null); }
                    catch { _stream.Close(); _file.Close(); throw; }
                    // Returns when ReadStream calls Set; the event is disposed right after, so
                    // _downloadWait must not be used once this block exits.
                    _downloadWait.WaitOne(Timeout.Infinite, false);
                }
                // A read or write error that ReadStream caught fails the download here.
                if (_exception != null) throw _exception;
            }
            else request.Abort();
        }
        /// <summary>
        /// Callback for each read. It either records a block and starts the next read, returning
        /// early, or falls through to close everything and release the worker. For example, a
        /// 2500-byte body could arrive as 1024, 1024 and 452 bytes; the fourth read returns 0,
        /// which fires the last progress event and ends the chain.
        /// </summary>
        protected void ReadStream(IAsyncResult asyncResult)
        {
            // If _waitHandle is signalled first and _canceled is set, EndRead is skipped and the
            // chain ends.
            WaitHandle.WaitAny(new WaitHandle[] { _waitHandle, asyncResult.AsyncWaitHandle });

            try
            {
                if (!this._canceled)
                {
                    int size = _stream.EndRead(asyncResult);

                    // ファイルに書込みし、情報取得
                    if (size > 0)
                    {
                        // Updated under the lock because PresentGetResponse and progress snapshots
                        // read it from other threads, and a long is not written atomically on
                        // 32-bit runtimes.
                        lock (_syncObject)
                            _dataSet.Download += size;

                        _file.Write(_buffer, 0, size);
                    }

                    // 進捗の設定
                    if (this.DownloadFileProgress != null && (size == 0 || _watch.ElapsedMilliseconds - this._lastTime > this._interval))
                    {
                        // The lock is held while the handler runs. A handler may call
                        // PresentGetResponse on this thread because the lock is reentrant, but
                        // other threads wait until it returns. With _interval 500, _lastTime 1000
                        // and 1600 ms elapsed, 600 > 500, so the event fires; the end-of-stream
                        // read (size 0) fires regardless.
                        lock (this._syncObject)
                        {
                            var response = new DownloadFileResponse(this._dataSet);
                            // Progress runs on the read-callback thread, not through _asyncOp.
                            this.DownloadFileProgress(this, new DownloadFileCompletedEventArgs(response, null, false, this._taskId));
                            _lastTime = _watch.ElapsedMilliseconds;
                        }
                    }

                    // 続行
                    if (size > 0)
                    {
                        // The next read uses the same buffer and callback; returning skips the
                        // cleanup below.
                        _stream.BeginRead(_buffer, 0, _buffer.Length, this.ReadStream, null);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from EndRead, Write, the progress handler or the next BeginRead all land
                // here.
                this._exception = ex;
            }

            // Reached on end of stream, cancel or a read or write error; closes both streams and
            // then wakes the waiting worker. The read's wait handle is left open: a finished read
            // may be a shared, cached task (Mono), whose handle later reads still wait on.
            _watch.Stop();
            _stream.Close();
            _file.Close();
            _downloadWait.Set();
        }

        /// <summary>
        /// Both callback types receive the request as sender, so a handler can call
        /// PresentGetResponse on it.
        /// </summary>
        public delegate void DownloadFileCompletedEventHandler(DownloadFileRequest sender, DownloadFileCompletedEventArgs e);
        public delegate void DownloadFileProgressEventHandler(DownloadFileRequest sender, DownloadFileCompletedEventArgs e);
    }
}
