namespace NicoNico.API.Request
{
    /// <summary>
    /// 動画ファイルをダウンロードするレスポンスです。
    /// </summary>
    public class DownloadFileResponse
    {
        /// <summary>
        /// The data set is a struct, so this holds its own copy; later updates made by the request
        /// do not show here.
        /// </summary>
        protected DownloadFileDataSet _dataSet;

        public DownloadFileResponse(DownloadFileDataSet dataSet)
        {
            this._dataSet = dataSet;
        }

        public string FileUrl
        {
            get { return this._dataSet.FileUrl; }
        }
        public string FilePath
        {
            get { return this._dataSet.FilePath; }
        }
        public long Size
        {
            get { return this._dataSet.Size; }
        }
        public long Download
        {
            get { return this._dataSet.Download; }
        }
    }
}
