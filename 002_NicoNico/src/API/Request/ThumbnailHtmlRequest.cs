/*
 * Downloads the thumbnail HTML for a video id as a string, and defines the event args that carry
 * that string. The caller can block through GetResponse or run it on a worker through
 * BeginGetResponse. The video id is formatted into NicoUrl.ThumbnailHtml. The worker waits on
 * either the response or _waitHandle and aborts the request if the handle is signalled first. On
 * the asynchronous path, ThreadStart catches any exception, calls OnAsyncCompleted and posts
 * ThreadEnd through _asyncOp, which fires the callbacks once and clears them.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Threading;

namespace NicoNico.API.Request
{
    public class ThumbnailHtmlRequest : AsyncHttpRequest
    {
        /// <summary>
        /// Stays null until a response is read and is never reset. A cancelled or failed request
        /// therefore leaves it null, or holding the text of an earlier call on this instance.
        /// </summary>
        protected string _dataSet;

        public ThumbnailHtmlRequest(int taskId, SessionInfo sessionInfo) :
            this(taskId, sessionInfo, null) { }

        public ThumbnailHtmlRequest(int taskId, SessionInfo sessionInfo, AsyncCompletedEventHandler callback) :
            base(taskId, sessionInfo, callback)
        {
        }

        public delegate void ThumbnailHtmlCompletedEventHandler(ThumbnailHtmlRequest sender, ThumbnailHtmlCompletedEventArgs e);
        protected event ThumbnailHtmlCompletedEventHandler ThumbnailHtmlCompleted;

        /// <summary>
        /// Runs the worker on the calling thread, so exceptions from the request reach the caller
        /// directly.
        /// </summary>
        public string GetResponse(string videoId)
        {
            _waitHandle.Reset();
            ThumbnailHtmlWorker(videoId);
            return _dataSet;
        }

        public void BeginGetResponse(string videoId, ThumbnailHtmlCompletedEventHandler callback)
        {
            ThumbnailHtmlCompleted += callback;
            _waitHandle.Reset();
            ThumbnailHtmlWorkerEventHandler worker = ThreadStart;
            worker.BeginInvoke(videoId, null, null);
        }

        public string EndGetResponse()
        {
            if (_canceled)
                ThrowHelper.InvalidOperationException();
            return _dataSet;
        }

        private delegate void ThumbnailHtmlWorkerEventHandler(string videoId);
        protected void ThreadStart(string videoId)
        {
            try
            {
                ThumbnailHtmlWorker(videoId);
            }
            catch (Exception e)
            {
                _exception = e;
            }
            finally
            {
                // The args carry _dataSet even when the worker threw; reading Response then throws
                // through RaiseExceptionIfNecessary instead of returning it.
                ThumbnailHtmlCompletedEventArgs e = new ThumbnailHtmlCompletedEventArgs(_dataSet, _exception, _canceled, _taskId);
                OnAsyncCompleted(e);
                _asyncOp.PostOperationCompleted(ThreadEnd, e);
            }
        }

        protected void ThreadEnd(object operationState)
        {
            if (ThumbnailHtmlCompleted != null)
            {
                ThumbnailHtmlCompleted(this, operationState as ThumbnailHtmlCompletedEventArgs);
                ThumbnailHtmlCompleted = null;
            }
        }

        protected void ThumbnailHtmlWorker(string videoId)
        {
            string url = string.Format(NicoUrl.ThumbnailHtml, videoId);
            HttpWebRequest req = CreateHttpGetRequest(url, NicoUrl.ThumbnailHtmlReferer);

            IAsyncResult result = req.BeginGetResponse(null, req);
            WaitHandle.WaitAny(new WaitHandle[] { _waitHandle, result.AsyncWaitHandle }, Timeout.Infinite, false);
            CloseWaitHandle(result);

            if (result.IsCompleted)
            {
                HttpWebResponse res = (HttpWebResponse)req.EndGetResponse(result);
                _dataSet = GetResponseText(res);
            }
            else req.Abort();
        }
    }

    /// <summary>
    /// Result args for the thumbnail HTML; the taskId is passed to the base class as the user
    /// state.
    /// </summary>
    public class ThumbnailHtmlCompletedEventArgs : AsyncCompletedEventArgs
    {
        protected string _response;

        public ThumbnailHtmlCompletedEventArgs(string response, Exception error, bool cancelled, int taskId) :
            base(error, cancelled, taskId)
        {
            _response = response;
        }

        public string Response
        {
            get
            {
                // Throws if the operation failed or was cancelled, so callers check Error or
                // Cancelled first to avoid an exception here.
                RaiseExceptionIfNecessary();
                return _response;
            }
        }
    }
}
