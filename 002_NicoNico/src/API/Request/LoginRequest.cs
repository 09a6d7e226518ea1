/*
 * Logs in by posting the mail address and password as form values and reading the result from two
 * response headers. The caller can block through GetResponse or run it on a worker through
 * BeginGetResponse. Both paths reset _waitHandle before LoginWorker so the wait starts
 * unsignalled; signalling it during the wait aborts the request. The asynchronous path stores any
 * exception, calls OnAsyncCompleted, then posts ThreadEnd through _asyncOp to fire and clear the
 * callbacks. Results live in the shared _dataSet, which EndGetResponse wraps in a LoginResponse.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Threading;

namespace NicoNico.API.Request
{
    public class LoginRequest : AsyncHttpRequest
    {
        protected LoginDataSet _dataSet;

        public LoginRequest(int taskId, SessionInfo sessionInfo) :
            this(taskId, sessionInfo, null) { }

        public LoginRequest(int taskId, SessionInfo sessionInfo, AsyncCompletedEventHandler callback) :
            base(taskId, sessionInfo, callback)
        {
            _dataSet = default(LoginDataSet);
        }

        public delegate void LoginCompletedEventHandler(LoginRequest sender, LoginCompletedEventArgs e);
        protected event LoginCompletedEventHandler LoginCompleted;

        /// <summary>
        /// Returns only the LoggedIn flag; UserId is reachable through the LoginResponse that
        /// EndGetResponse builds from the same _dataSet.
        /// </summary>
        public bool GetResponse(string mail, string password)
        {
            _waitHandle.Reset();
            LoginWorker(mail, password);
            return _dataSet.LoggedIn;
        }

        public void BeginGetResponse(string mail, string password, LoginCompletedEventHandler callback)
        {
            LoginCompleted += callback;
            _waitHandle.Reset();
            LoginWorkerEventHandler worker = ThreadStart;
            worker.BeginInvoke(mail, password, null, null);
        }

        public LoginResponse EndGetResponse()
        {
            if (_canceled)
                ThrowHelper.InvalidOperationException();
            return new LoginResponse(_dataSet);
        }

        private delegate void LoginWorkerEventHandler(string mail, string password);
        protected void ThreadStart(string mail, string password)
        {
            try
            {
                LoginWorker(mail, password);
            }
            catch (Exception e)
            {
                _exception = e;
            }
            finally
            {
                LoginResponse response = new LoginResponse(_dataSet);
                // The response is built even when LoginWorker threw, holding whatever fields were
                // set before the throw, and _canceled is read as it stands at completion.
                LoginCompletedEventArgs e = new LoginCompletedEventArgs(response, _exception, _canceled, _taskId);
                OnAsyncCompleted(e);
                _asyncOp.PostOperationCompleted(ThreadEnd, e);
            }
        }

        protected void ThreadEnd(object operationState)
        {
            if (LoginCompleted != null)
            {
                LoginCompleted(this, operationState as LoginCompletedEventArgs);
                // Clearing after the call makes each subscription fire exactly once.
                LoginCompleted = null;
            }
        }

        protected void LoginWorker(string mail, string password)
        {
            _dataSet.MailAddress = mail;
            _dataSet.Password = password;

            // The mail address and password go in the POST body, not in the URL.
            string param = CreateLoginRequest(mail, password);
            HttpWebRequest req = CreateHttpPostRequest(NicoUrl.Login, NicoUrl.LoginReferer, param);

            IAsyncResult result = req.BeginGetResponse(null, req);
            WaitHandle.WaitAny(new WaitHandle[] { _waitHandle, result.AsyncWaitHandle }, Timeout.Infinite, false);
            CloseWaitHandle(result);

            if (result.IsCompleted)
            {
                using (HttpWebResponse res = (HttpWebResponse)req.EndGetResponse(result))
                {
                    // Login counts as successful only when the header is exactly "1"; a missing
                    // header reads as null and so gives false. UserId is likewise null when its
                    // header is absent.
                    _dataSet.LoggedIn = res.Headers["x-niconico-authflag"] == "1";
                    _dataSet.UserId = res.Headers["x-niconico-id"];
                }
            }
            else req.Abort();
        }

        /// <summary>
        /// Builds the form body; site is always "niconico", and mail and password are handed
        /// unchanged to CreateUrlValues.
        /// </summary>
        public string CreateLoginRequest(string mail, string password)
        {
            var parameters = new System.Collections.Generic.Dictionary<string, string>();
            parameters.Add("site", "niconico");
            parameters.Add("mail", mail);
            parameters.Add("password", password);
            return CreateUrlValues(parameters);
        }
    }
}
