/*
 * Carries a ThumbnailInfoResponse to completion callbacks, with taskId as the user state. Response
 * throws instead of returning when the operation failed or was cancelled, so check Error and
 * Cancelled before reading it.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;

namespace NicoNico.API.Request
{
    public class ThumbnailInfoCompletedEventArgs : AsyncCompletedEventArgs
    {
        protected ThumbnailInfoResponse _response;

        public ThumbnailInfoCompletedEventArgs(ThumbnailInfoResponse response, Exception error, bool cancelled, int taskId) :
            base(error, cancelled, taskId)
        {
            _response = response;
        }

        public ThumbnailInfoResponse Response
        {
            get
            {
                RaiseExceptionIfNecessary();
                return _response;
            }
        }
    }
}
