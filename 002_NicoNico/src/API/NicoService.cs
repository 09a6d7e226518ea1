/*
 * Wraps each remote request type in a blocking method and an Async variant, all sharing the
 * session info held by the base class. Blocking methods build a request with task id 0 and
 * register it. They call GetResponse and unregister the request in a finally block, even when it
 * throws. Async methods take a fresh task id, pass OnAsyncCompleted and the matching public event
 * to the request, register it and return the id at once. OnAsyncCompleted records login state from
 * a successful LoginRequest, and SetCookie seeds the shared cookie jar used by later requests.
 */
using System;
using System.Net;
using System.ComponentModel;
using NicoNico.API.Request;

namespace NicoNico.API
{
    public class NicoService : VideoService
    {
        /// <summary>
        /// Set only in OnAsyncCompleted; the synchronous Login does not pass that callback to its
        /// request, so it leaves this flag unchanged.
        /// </summary>
        protected bool _loggedIn;
        /// <summary>
        /// User id from the last error-free LoginRequest that went through OnAsyncCompleted.
        /// </summary>
        protected string _userId;

        public NicoService()
        {
        }

        /// <summary>
        /// Each event is handed to the request's BeginGetResponse by the matching Async method, and
        /// is null when nobody has subscribed.
        /// </summary>
        public event NicoNico.API.Request.LoginRequest.LoginCompletedEventHandler LoginCompleted;
        public event NicoNico.API.Request.VideoInfoRequest.VideoInfoCompletedEventHandler VideoInfoCompleted;
        public event NicoNico.API.Request.ThumbnailInfoRequest.ThumbnailInfoCompletedEventHandler ThumbnailInfoCompleted;
        public event NicoNico.API.Request.ThumbnailHtmlRequest.ThumbnailHtmlCompletedEventHandler ThumbnailHtmlCompleted;
        public event NicoNico.API.Request.GetCommentRequest.GetCommentCompletedEventHandler GetCommentCompleted;
        public event NicoNico.API.Request.DownloadFileRequest.DownloadFileCompletedEventHandler DownloadFileCompleted;
        public event NicoNico.API.Request.DownloadFileRequest.DownloadFileProgressEventHandler DownloadFileProgress;
        public event NicoNico.API.Request.DownloadCookieRequest.DownloadCookieCompletedEventHandler DownloadCookieCompleted;

        public bool LoggedIn
        {
            get
            {
                return _loggedIn;
            }
        }

        public void SetCookie(string cookie)
        {
            // Every cookie parsed here gets this domain, with its leading dot, and the root path,
            // whatever the input string says.
            string domain = ".nicovideo.jp";
            string path = "/";

            // Splits a header-style string, so "a=1; b=2" becomes cookies named "a" and "b" with
            // values "1" and "2".
            string[] cookies = cookie.Split(';');

            foreach(var oneCookie in cookies)
            {
                //前後にある空白を取り除いて
                string cookieBody = oneCookie.Trim();

                //KEYとBODYを分離する
                int equalsPos = cookieBody.IndexOf('=');
                // Fragments with no '=', such as the empty piece after a trailing ';', are skipped
                // rather than added.
                if (equalsPos < 0)
                {
                    continue;
                }

                // Splits at the first '=' only, so "k=a=b" gives the name "k" and the value "a=b".
                this._sessionInfo.Cookies.Add(new Cookie(cookieBody.Substring(0, equalsPos), cookieBody.Substring(equalsPos + 1), path, domain));
            }
        }

        /// <summary>
        /// Every Async method passes this as the request callback, so it runs for all asynchronous
        /// completions, not just logins.
        /// </summary>
        protected override void OnAsyncCompleted(AsyncHttpRequest sender, AsyncCompletedEventArgs args)
        {
            if (sender is LoginRequest)
            {
                // The "as" cast relies on a LoginRequest always completing with
                // LoginCompletedEventArgs.
                LoginCompletedEventArgs e = args as LoginCompletedEventArgs;
                // A failed login keeps the previous LoggedIn and user id values.
                if (e.Error == null)
                {
                    this._loggedIn = e.Response.LoggedIn;
                    this._userId = e.Response.UserId;
                }
            }

            // Login state is stored before the base implementation runs.
            base.OnAsyncCompleted(sender, args);
        }

        // ログイン関連

        public bool Login(string mail, string password)
        {
            // Task id 0 and no callback mark a synchronous request.
            LoginRequest req = new LoginRequest(0, _sessionInfo);
            AddAsyncOperation(req);
            // The finally block unregisters the request whether GetResponse returns or throws.
            try { return req.GetResponse(mail, password); }
            finally { RemoveAsyncOperation(req); }
        }

        public int LoginAsync(string mail, string password)
        {

            // The id is returned to the caller to identify this operation; the request stays
            // registered after BeginGetResponse returns.
            int taskId = NewTaskId();
            LoginRequest req = new LoginRequest(taskId, _sessionInfo, OnAsyncCompleted);
            AddAsyncOperation(req);
            req.BeginGetResponse(mail, password, LoginCompleted);
            return taskId;
        }

        // 動画情報
        public VideoInfoResponse VideoInfo(string videoId)
        {
            VideoInfoRequest req = new VideoInfoRequest(0, _sessionInfo);
            AddAsyncOperation(req);
            try { return req.GetResponse(videoId); }
            finally { RemoveAsyncOperation(req); }
        }

        public int VideoInfoAsync(string videoId)
        {
            int taskId = NewTaskId();
            VideoInfoRequest req = new VideoInfoRequest(taskId, _sessionInfo, OnAsyncCompleted);
            AddAsyncOperation(req);

            req.BeginGetResponse(videoId, VideoInfoCompleted);
            return taskId;
        }

        // サムネイル情報
        public ThumbnailInfoResponse ThumbnailInfo(string videoId)
        {
            ThumbnailInfoRequest req = new ThumbnailInfoRequest(0, _sessionInfo);
            AddAsyncOperation(req);
            try { return req.GetResponse(videoId); }
            finally { RemoveAsyncOperation(req); }
        }

        public int ThumbnailInfoAsync(string videoId)
        {

            int taskId = NewTaskId();
            ThumbnailInfoRequest req = new ThumbnailInfoRequest(taskId, _sessionInfo, OnAsyncCompleted);
            AddAsyncOperation(req);
            req.BeginGetResponse(videoId, ThumbnailInfoCompleted);
            return taskId;
        }

        public string ThumbnailHtml(string videoId)
        {
            ThumbnailHtmlRequest req = new ThumbnailHtmlRequest(0, _sessionInfo);
            AddAsyncOperation(req);
            try { return req.GetResponse(videoId); }
            finally { RemoveAsyncOperation(req); }
        }

        public int ThumbnailHtmlAsync(string videoId)
        {

            int taskId = NewTaskId();
            ThumbnailHtmlRequest req = new ThumbnailHtmlRequest(taskId, _sessionInfo, OnAsyncCompleted);
            AddAsyncOperation(req);
            req.BeginGetResponse(videoId, ThumbnailHtmlCompleted);
            return taskId;
        }

        // コメント取得
        public GetCommentResponse GetComment(VideoInfoResponse videoInfo, long when, int resFrom)
        {
            // The when and resFrom values are forwarded unchanged, together with the video info
            // from an earlier VideoInfo call.
            GetCommentRequest req = new GetCommentRequest(0, _sessionInfo);
            AddAsyncOperation(req);
            try { return req.GetResponse(videoInfo, when, resFrom); }
            finally { RemoveAsyncOperation(req); }
        }
        
        public int GetCommentAsync(VideoInfoResponse videoInfo, long when, int resFrom)
        {

            int taskId = NewTaskId();
            GetCommentRequest req = new GetCommentRequest(taskId, _sessionInfo, OnAsyncCompleted);
            AddAsyncOperation(req);
            req.BeginGetResponse(videoInfo, when, resFrom, GetCommentCompleted);
            return taskId;
        }

        public DownloadCookieResponse DownloadCookie(string url)
        {
            DownloadCookieRequest req = new DownloadCookieRequest(0, _sessionInfo);
            AddAsyncOperation(req);
            try { return req.GetResponse(url); }
            finally { RemoveAsyncOperation(req); }
        }

        public int DownloadCookieAsync(string url)
        {

            int taskId = NewTaskId();
            DownloadCookieRequest req = new DownloadCookieRequest(taskId, _sessionInfo, OnAsyncCompleted);
            AddAsyncOperation(req);
            req.BeginGetResponse(url, DownloadCookieCompleted);
            return taskId;
        }

        // ファイルダウンロード
        public DownloadFileResponse DownloadFile(string url, string path)
        {
            DownloadFileRequest req = new DownloadFileRequest(0, _sessionInfo);
            AddAsyncOperation(req);
            try { return req.GetResponse(url, path); }
            finally { RemoveAsyncOperation(req); }
        }

        public int DownloadFileAsync(string url, string path, int interval)
        {
            int taskId = NewTaskId();
            DownloadFileRequest req = new DownloadFileRequest(taskId, _sessionInfo, OnAsyncCompleted);
            AddAsyncOperation(req);
            // The interval is forwarded to the request along with both the completion and progress
            // events.
            req.BeginGetResponse(url, path, DownloadFileCompleted, DownloadFileProgress, interval);
            return taskId;
        }
    }

}
