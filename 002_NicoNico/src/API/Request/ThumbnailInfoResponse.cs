/*
 * Gives read-only access to a video's thumbnail details, including title, description, counts,
 * first retrieval time, length, URLs and tags, by passing each property straight through to the
 * data set given to the constructor.
 */
using System;
using System.Web;
using System.Collections.Generic;

namespace NicoNico.API.Request
{
    /// <summary>
    /// サムネイル情報を取得するレスポンスです。
    /// </summary>
    public class ThumbnailInfoResponse
    {
        /// <summary>
        /// No property assigns to it, so what the response reports changes only if the data set's
        /// own referenced contents change.
        /// </summary>
        protected ThumbnailInfoDataSet _dataSet;

        public ThumbnailInfoResponse(ThumbnailInfoDataSet dataSet)
        {
            this._dataSet = dataSet;
        }

        public string VideoId
        {
            get { return this._dataSet.VideoId; }
        }
        public string Title
        {
            get { return this._dataSet.Title; }
        }
        public string Description
        {
            get { return this._dataSet.Description; }
        }
        public string ThumbnailUrl
        {
            get { return this._dataSet.ThumbnailUrl; }
        }
        /// <summary>
        /// FirstRetrieve and Length are returned exactly as stored; no time zone or unit conversion
        /// happens here.
        /// </summary>
        public DateTime FirstRetrieve
        {
            get { return this._dataSet.FirstRetrieve; }
        }
        public TimeSpan Length
        {
            get { return this._dataSet.Length; }
        }
        public int ViewCounter
        {
            get { return this._dataSet.ViewCounter; }
        }
        public int CommentNum
        {
            get { return this._dataSet.CommentNum; }
        }
        public int MylistCounter
        {
            get { return this._dataSet.MylistCounter; }
        }
        public string LastResBody
        {
            get { return this._dataSet.LastResBody; }
        }
        public string WatchUrl
        {
            get { return this._dataSet.WatchUrl; }
        }
        public string ThumbType
        {
            get { return this._dataSet.ThumbType; }
        }
        /// <summary>
        /// Returns the data set's own List rather than a copy, so a caller that adds or removes
        /// tags changes what this response reports.
        /// </summary>
        public List<string> Tags
        {
            get { return this._dataSet.Tags; }
        }
    }
}
