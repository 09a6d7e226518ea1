/*
 * Fetches a URL with a GET request so that the cookies the server sends are collected into the
 * session's cookie container. The caller can block through GetResponse or run it on a worker
 * through BeginGetResponse. Both paths reset _waitHandle and run DownloadCookieWorker, which waits
 * on either that handle or the HTTP response and aborts the request if the handle is signalled
 * first. The asynchronous path records any exception, calls OnAsyncCompleted, then posts ThreadEnd
 * through _asyncOp, which fires the subscribed callbacks once and clears them. EndGetResponse then
 * wraps the shared _dataSet.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Web;
using System.Threading;
using NicoNico.Collections;

namespace NicoNico.API.Request
{
    public class DownloadCookieRequest : AsyncHttpRequest
    {
        protected DownloadCookieDataSet _dataSet;

        public DownloadCookieRequest(int taskId, SessionInfo sessionInfo) :
            this(taskId, sessionInfo, null) { }

        public DownloadCookieRequest(int taskId, SessionInfo sessionInfo, AsyncCompletedEventHandler callback) :
            base(taskId, sessionInfo, callback)
        {
            _dataSet = default(DownloadCookieDataSet);
        }

        public delegate void DownloadCookieCompletedEventHandler(DownloadCookieRequest sender, DownloadCookieCompletedEventArgs e);
        protected event DownloadCookieCompletedEventHandler DownloadCookieCompleted;

        public DownloadCookieResponse GetResponse(string url)
        {
            _waitHandle.Reset();
            DownloadCookieWorker(url);
            return new DownloadCookieResponse(_dataSet);
        }

        public void BeginGetResponse(string url, DownloadCookieCompletedEventHandler callback)
        {
            // The callback stays subscribed only until ThreadEnd runs, so each asynchronous call
            // must pass its own.
            DownloadCookieCompleted += callback;
            _waitHandle.Reset();
            DownloadCookieWorkerEventHandler worker = ThreadStart;
            worker.BeginInvoke(url, null, null);
        }

        public DownloadCookieResponse EndGetResponse()
        {
            // EndGetResponse does not wait for the worker; it wraps whatever _dataSet holds at
            // that moment, and refuses once the request was cancelled.
            if (_canceled)
                ThrowHelper.InvalidOperationException();
            return new DownloadCookieResponse(_dataSet);
        }

        private delegate void DownloadCookieWorkerEventHandler(string url);
        protected void ThreadStart(string url)
        {
            try
            {
                DownloadCookieWorker(url);
            }
            catch (Exception e)
            {
                _exception = e;
            }
            finally
            {
                DownloadCookieResponse response = new DownloadCookieResponse(_dataSet);
                DownloadCookieCompletedEventArgs e = new DownloadCookieCompletedEventArgs(response, _exception, _canceled, _taskId);
                OnAsyncCompleted(e);
                _asyncOp.PostOperationCompleted(ThreadEnd, e);
            }
        }

        protected void ThreadEnd(object operationState)
        {
            if (DownloadCookieCompleted != null)
            {
                DownloadCookieCompleted(this, operationState as DownloadCookieCompletedEventArgs);
                DownloadCookieCompleted = null;
            }
        }

        protected void DownloadCookieWorker(string url)
        {
            _dataSet.URL = url;
            // CookieContainer is a reference type, so the cookies added below land in the
            // session's own container, not in a copy.
            _dataSet.Cookies = _sessionInfo.Cookies;

            HttpWebRequest req = CreateHttpGetRequest(url, NicoUrl.WatchReferer);

            IAsyncResult result = req.BeginGetResponse(null, req);
            // Returns when either the response arrives or _waitHandle is signalled; in the latter
            // case IsCompleted is false and the request is aborted instead of read.
            WaitHandle.WaitAny(new WaitHandle[] { _waitHandle, result.AsyncWaitHandle }, Timeout.Infinite, false);
            CloseWaitHandle(result);

            if (result.IsCompleted)
            {
                using (HttpWebResponse res = (HttpWebResponse)req.EndGetResponse(result))
                    _dataSet.Cookies.Add(res.Cookies);
            }
            else req.Abort();
        }
    }
}
