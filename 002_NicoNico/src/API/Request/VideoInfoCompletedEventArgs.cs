/*
 * Hands a video info result to completion handlers along with the base class's error, cancel flag
 * and task id.
 */
using System;
using System.ComponentModel;
using NicoNico.API.Request;

namespace NicoNico.API.Request
{
    /// <summary>
    /// ビデオ情報取得完了時に発行される情報を持つクラスです。
    /// </summary>
    public class VideoInfoCompletedEventArgs : AsyncCompletedEventArgs
    {
        protected VideoInfoResponse _response;

        public VideoInfoCompletedEventArgs(VideoInfoResponse response, Exception error, bool cancelled, int taskId)
            : base(error, cancelled, taskId)
        {
            this._response = response;
        }

        public VideoInfoResponse Response
        {
            get
            {
                // Rethrows a stored error wrapped in TargetInvocationException, or throws
                // InvalidOperationException if the operation was canceled; only a clean completion
                // returns the value.
                this.RaiseExceptionIfNecessary();
                return this._response;
            }
        }
    }
}
