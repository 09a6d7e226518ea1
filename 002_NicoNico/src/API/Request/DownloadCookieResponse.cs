/*
 * Wraps a DownloadCookieDataSet given at construction and exposes its cookie container and URL as
 * read-only properties.
 */
using System.Net;

namespace NicoNico.API.Request
{
    public class DownloadCookieResponse
    {
        protected DownloadCookieDataSet _dataSet;

        public DownloadCookieResponse(DownloadCookieDataSet dataSet)
        {
            _dataSet = dataSet;
        }

        // API
        public CookieContainer Cookies { get { return _dataSet.Cookies; } }
        public string URL { get { return _dataSet.URL; } }
    }
}
