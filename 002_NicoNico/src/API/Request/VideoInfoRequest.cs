/*
 * Requests a video's info by formatting its id into NicoUrl.GetFlv, parsing the reply text with
 * ParseUrlValues and handing the result to ReadHeader on VideoInfoDataSet. The caller can block
 * through GetResponse or run it on a worker through BeginGetResponse. The worker waits on either
 * the response or _waitHandle and aborts the request if the handle is signalled first. The
 * asynchronous path stores any exception, calls OnAsyncCompleted and posts ThreadEnd through
 * _asyncOp to fire the subscribed callbacks once. EndGetResponse wraps whatever _dataSet holds at
 * that time.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Threading;

namespace NicoNico.API.Request
{
    public class VideoInfoRequest : AsyncHttpRequest
    {
        protected VideoInfoDataSet _dataSet;

        public VideoInfoRequest(int taskId, SessionInfo sessionInfo) :
            this(taskId, sessionInfo, null) { }

        public VideoInfoRequest(int taskId, SessionInfo sessionInfo, AsyncCompletedEventHandler callback) :
            base(taskId, sessionInfo, callback)
        {
            _dataSet = default(VideoInfoDataSet);
        }

        public delegate void VideoInfoCompletedEventHandler(VideoInfoRequest sender, VideoInfoCompletedEventArgs e);
        protected event VideoInfoCompletedEventHandler VideoInfoCompleted;

        public VideoInfoResponse GetResponse(string videoId)
        {
            // Reset before every run so the wait in VideoInfoWorker starts unsignalled.
            _waitHandle.Reset();
            VideoInfoWorker(videoId);
            return new VideoInfoResponse(_dataSet);
        }

        public void BeginGetResponse(string videoId, VideoInfoCompletedEventHandler callback)
        {
            VideoInfoCompleted += callback;
            _waitHandle.Reset();
            VideoInfoWorkerEventHandler worker = ThreadStart;
            worker.BeginInvoke(videoId, null, null);
        }

        public VideoInfoResponse EndGetResponse()
        {
            if (_canceled)
                ThrowHelper.InvalidOperationException();
            return new VideoInfoResponse(_dataSet);
        }

        private delegate void VideoInfoWorkerEventHandler(string videoId);
        protected void ThreadStart(string videoId)
        {
            try
            {
                VideoInfoWorker(videoId);
            }
            catch (Exception e)
            {
                _exception = e;
            }
            finally
            {
                // Built even when the worker threw; the exception and _canceled travel alongside
                // it in the args.
                VideoInfoResponse response = new VideoInfoResponse(_dataSet);
                VideoInfoCompletedEventArgs e = new VideoInfoCompletedEventArgs(response, _exception, _canceled, _taskId);
                OnAsyncCompleted(e);
                _asyncOp.PostOperationCompleted(ThreadEnd, e);
            }
        }

        protected void ThreadEnd(object operationState)
        {
            if (VideoInfoCompleted != null)
            {
                VideoInfoCompleted(this, operationState as VideoInfoCompletedEventArgs);
                VideoInfoCompleted = null;
            }
        }

        protected void VideoInfoWorker(string videoId)
        {
            // Set before the request, so VideoId is known even when the request fails or is
            // aborted.
            _dataSet.VideoId = videoId;

            string url = string.Format(NicoUrl.GetFlv, videoId);
            // The referer is also built from the video id.
            HttpWebRequest req = CreateHttpGetRequest(url, string.Format(NicoUrl.GetFlvReferer, videoId));

            IAsyncResult result = req.BeginGetResponse(null, req);
            WaitHandle.WaitAny(new WaitHandle[] { _waitHandle, result.AsyncWaitHandle }, Timeout.Infinite, false);
            CloseWaitHandle(result);

            if (result.IsCompleted)
            {
                HttpWebResponse res = (HttpWebResponse)req.EndGetResponse(result);
                string text = GetResponseText(res);
                // ReadHeader runs only for a completed response; on abort the other fields keep
                // their earlier values.
                _dataSet.ReadHeader(ParseUrlValues(text));
            }
            else req.Abort();
        }
    }
}
