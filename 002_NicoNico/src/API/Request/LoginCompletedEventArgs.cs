/*
 * Carries a login result to completion handlers, together with the error, cancel flag and task id
 * kept by AsyncCompletedEventArgs.
 */
using System;
using System.ComponentModel;
using NicoNico.API.Request;

namespace NicoNico.API.Request
{
    /// <summary>
    /// ログイン完了時に発行される情報を持つクラスです。
    /// </summary>
    public class LoginCompletedEventArgs : AsyncCompletedEventArgs
    {
        protected LoginResponse _response;

        public LoginCompletedEventArgs(LoginResponse response, Exception error, bool cancelled, int taskId)
            :base(error, cancelled, taskId)
        {
            this._response = response;
        }

        public LoginResponse Response
        {
            get
            {
                // A failed or canceled login makes this getter throw instead of returning, so
                // handlers should test Error and Cancelled before reading Response.
                this.RaiseExceptionIfNecessary();
                return this._response;
            }
        }
    }
}
