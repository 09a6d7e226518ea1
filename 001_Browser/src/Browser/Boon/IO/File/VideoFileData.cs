using NicoNico.API;

namespace Browser.Boon.IO.File
{
    /// <summary>
    /// 論理ファイルに保存されている動画のデータです.
    /// 詳細情報はNNDDMovieDetailを使用してください.
    /// </summary>
    internal class VideoFileData
    {
        /// <summary>
        /// ダウンロード状況: 待機中
        /// </summary>
        public static readonly int DOWNLOAD_WAITING = 0;

        /// <summary>
        /// ダウンロード状況: ダウンロード中
        /// </summary>
        public static readonly int DOWNLOAD_PROCESSING = 1;

        /// <summary>
        /// ダウンロード状況: ダウンロード完了
        /// </summary>
        public static readonly int DOWNLOAD_COMPLETED = 2;

        /// <summary>
        /// ダウンロード状況: ダウンロードキャンセル
        /// </summary>
        public static readonly int DOWNLOAD_CANCELLED = 9;

        /// <summary>
        /// 動画ID
        /// </summary>
        private string videoID_;

        /// <summary>
        /// 動画タイトル
        /// </summary>
        private string videoTitle_;

        /// <summary>
        /// 動画ファイルの状態
        /// </summary>
        private int videoFileStatus_;

        /// <summary>
        /// 動画ファイルの大きさ
        /// </summary>
        private int videoFileSize_;

        /// <summary>
        /// ダウンロード済みの動画ファイル
        /// </summary>
        private int videoFileDownloadedSize_;

        /// <summary>
        /// 動画の拡張子
        /// </summary>
        private string videoFileExtension_;

        /// <summary>
        /// 登録時間
        /// </summary>
        private long registeredTime_;

        /// <summary>
        /// NicoService
        /// </summary>
        private static NicoService nico_;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="videoID">動画ID</param>
        public VideoFileData(string videoID)
        {
            // Only the ID is set here. Status, sizes and registration time keep the default 0, and
            // status 0 equals DOWNLOAD_WAITING.
            this.videoID_ = videoID;

            // nico_ is static, so every VideoFileData shares one NicoService; the first
            // constructor call creates it and later calls reuse it.
            if(nico_ == null)
            {
                nico_ = new NicoService();
            }
        }
    }
}
