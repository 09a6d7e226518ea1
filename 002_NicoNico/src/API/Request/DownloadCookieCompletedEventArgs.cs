/*
 * Wraps a cookie download result for completion handlers, alongside the error, cancel flag and
 * task id that AsyncCompletedEventArgs keeps.
 */
using System;
using System.ComponentModel;
using NicoNico.API.Request;

namespace NicoNico.API.Request
{
    /// <summary>
    /// ダウンロードCookie完了時に発行される情報を持つクラスです。
    /// </summary>
    public class DownloadCookieCompletedEventArgs : AsyncCompletedEventArgs
    {
        protected DownloadCookieResponse _response;

        public DownloadCookieCompletedEventArgs(DownloadCookieResponse response, Exception error, bool cancelled, int taskId)
            :base(error, cancelled, taskId)
        {
            this._response = response;
        }

        public DownloadCookieResponse Response
        {
            get
            {
                // Throws before returning when Error is set (wrapped in TargetInvocationException)
                // or when Cancelled is true (InvalidOperationException), so handlers should check
                // those first.
                this.RaiseExceptionIfNecessary();
                return this._response;
            }
        }
    }
}
