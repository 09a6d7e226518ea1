/*
 * Holds the values for fetching comments: video, thread, message server and user ids, plus When,
 * ResFrom, a wayback key and the comment text. SetVideoInfo fills the id fields from a video info
 * result, and GetCommentResponse wraps a copy of the struct in which only WaybackKey and Comment
 * can be changed afterwards.
 */
namespace NicoNico.API.Request
{
    /// <summary>
    /// コメントを取得するレスポンスです。
    /// </summary>
    public class GetCommentResponse
    {
        /// <summary>
        /// A struct copy, so the setters below change only this response's copy, never the data set
        /// the caller still holds.
        /// </summary>
        protected GetCommentDataSet _dataSet;

        public GetCommentResponse(GetCommentDataSet dataSet)
        {
            this._dataSet = dataSet;
        }

        public string VideoId
        {
            get { return this._dataSet.VideoId; }
        }
        public string ThreadId
        {
            get { return this._dataSet.ThreadId; }
        }
        public string MessageServer
        {
            get { return this._dataSet.MessageServer; }
        }
        public string UserId
        {
            get { return this._dataSet.UserId; }
        }
        public long When
        {
            get { return this._dataSet.When; }
        }
        public int ResFrom
        {
            get { return this._dataSet.ResFrom; }
        }
        public string WaybackKey
        {
            get { return this._dataSet.WaybackKey; }
            set { this._dataSet.WaybackKey = value; }
        }
        public string Comment
        {
            get { return this._dataSet.Comment; }
            set { this._dataSet.Comment = value; }
        }
    }

    /// <summary>
    /// コメントを取得するデータセットです。
    /// </summary>
    public struct GetCommentDataSet
    {
        public string VideoId;
        public string ThreadId;
        public string MessageServer;
        public string UserId;
        public long When;
        public int ResFrom;
        public string WaybackKey;
        public string Comment;

        /// <summary>
        /// VideoInfo情報を元にデータセットを設定します。
        /// </summary>
        /// <param name="videoInfo">VideoInfo情報</param>
        public void SetVideoInfo(VideoInfoResponse videoInfo)
        {
            // Copies only the four ids; When, ResFrom, WaybackKey and Comment keep their values.
            // Call it on a variable or field, not on a struct returned from a property, or the
            // change lands on a temporary copy and is lost.
            this.VideoId = videoInfo.VideoId;
            this.ThreadId = videoInfo.ThreadId;
            this.MessageServer = videoInfo.MessageServer;
            this.UserId = videoInfo.UserId;
        }
    }
}
