/*
 * Groups a file URL, a local path and two long counters in one mutable struct that is copied on
 * assignment.
 */
namespace NicoNico.API.Request
{
    public struct DownloadFileDataSet
    {
        public string FileUrl;
        public string FilePath;
        public long Size;
        public long Download;
    }
}
