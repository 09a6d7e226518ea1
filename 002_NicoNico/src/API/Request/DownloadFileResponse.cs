using NicoNico.API.Request;

namespace NicoNico.API.Request
{
    /// <summary>
    /// 動画ファイルをダウンロードするレスポンスです。
    /// </summary>
    public class DownloadFileResponse
    {
        /// <summary>
        /// Holds a reference to the shared data set, so values reflect later updates made by the
        /// request.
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
