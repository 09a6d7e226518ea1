/*
 * Gives a read-only view of the player info for one video: its ids, file, report and message
 * server URLs, deletion and state flags, user id, premium flag, nickname and access time. Each
 * property reads straight from the data set passed to the constructor.
 */
using System;
using NicoNico.Exceptions;

namespace NicoNico.API.Request
{
    /// <summary>
    /// 動画情報（ニコニコプレイヤー用レスポンスデータ）を取得するレスポンスです。
    /// </summary>
    public class VideoInfoResponse
    {
        /// <summary>
        /// There are no setters, and every member is a bool, int, string or DateTime, so values
        /// read from a response cannot be used to change it.
        /// </summary>
        protected VideoInfoDataSet _dataSet;

        public VideoInfoResponse(VideoInfoDataSet dataSet)
        {
            this._dataSet = dataSet;
        }

        /// <summary>
        /// Closed, Deleted and Done are passed through without interpretation; callers decide what
        /// the stored values mean.
        /// </summary>
        public bool Closed
        {
            get { return this._dataSet.Closed; }
        }
        public string VideoId
        {
            get { return this._dataSet.VideoId; }
        }
        public string ThreadId
        {
            get { return this._dataSet.ThreadId; }
        }
        public string L
        {
            get { return this._dataSet.L; }
        }
        public string FileUrl
        {
            get { return this._dataSet.FileUrl; }
        }
        public string ReportUrl
        {
            get { return this._dataSet.ReportUrl; }
        }
        public string MessageServer
        {
            get { return this._dataSet.MessageServer; }
        }
        public int Deleted
        {
            get { return this._dataSet.Deleted; }
        }
        public string UserId
        {
            get { return this._dataSet.UserId; }
        }
        public bool IsPremium
        {
            get { return this._dataSet.IsPremium; }
        }
        public string Nickname
        {
            get { return this._dataSet.Nickname; }
        }
        public DateTime AccessTime
        {
            get { return this._dataSet.AccessTime; }
        }
        public bool Done
        {
            get { return this._dataSet.Done; }
        }
    }
}
