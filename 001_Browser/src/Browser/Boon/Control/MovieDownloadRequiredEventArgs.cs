using System;

namespace Browser.Boon.Control
{
    /// <summary>
    /// AggregateGetterクラスで, 指定した動画がダウンロード対象論理ファイルに登録されていない場合に発行されるイベントのためのEventArgsクラス
    /// </summary>
    public class MovieDownloadRequiredEventArgs : EventArgs
    {
        /// <summary>
        /// 動画ID
        /// </summary>
        private string movieid;

        /// <summary>
        /// ダウンロードが必要な動画のID
        /// </summary>
        public string MovieID
        {
            // Read-only: the constructor stores the ID without checking it, so a null ID reaches
            // handlers unchanged.
            get { return movieid; }
        }

        /// <summary>
        /// インスタンスを初期化します
        /// </summary>
        public MovieDownloadRequiredEventArgs(string _movieId)
        {
            movieid = _movieId;
        }
    }

}
