/*
 * Holds the connection settings handed to requests, such as the DownloadFileRequest constructor: a
 * proxy, a timeout, a text encoding and a cookie container. All four start as null or 0 until
 * assigned.
 */
using System;
using System.Net;
using System.Text;

namespace NicoNico.API
{
    /// <summary>
    /// 接続状況を管理するクラスです。
    /// </summary>
    public class SessionInfo
    {
        private WebProxy _webProxy;
        private int _timeout;
        private Encoding _encoder;
        private CookieContainer _cookies;

        /// <summary>
        /// SessionInfo 情報の構築
        /// </summary>
        public SessionInfo()
        { }

        /// <summary>
        /// SessionInfo情報を開放します
        /// </summary>
        public virtual void Dispose()
        {
            // Drops the references so that the objects can be collected; afterwards the properties
            // return null until reassigned, while Timeout keeps its value.
            this._webProxy = null;
            this._encoder = null;
            this._cookies = null;
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// WebProxy 情報を取得します。
        /// </summary>
        public WebProxy WebProxy
        {
            get { return this._webProxy; }
            set { this._webProxy = value; }
        }

        /// <summary>
        /// タイムアウト時間を取得します。
        /// </summary>
        public int Timeout
        {
            get { return this._timeout; }
            set { this._timeout = value; }
        }

        /// <summary>
        /// エンコーディング情報を取得します。
        /// </summary>
        public Encoding Encoder
        {
            get { return this._encoder; }
            set { this._encoder = value; }
        }

        /// <summary>
        /// クッキーコンテナ情報を取得します。
        /// </summary>
        public CookieContainer Cookies
        {
            // Returned by reference, so anything that adds cookies through it changes them for
            // every holder of this SessionInfo.
            get { return this._cookies; }
            set { this._cookies = value; }
        }
    }
}
