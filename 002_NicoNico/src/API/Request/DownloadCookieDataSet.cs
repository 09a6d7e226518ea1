/*
 * Holds a target URL and the cookie container gathered for it.
 */
using System.Net;

namespace NicoNico.API.Request
{
    public struct DownloadCookieDataSet
    {
        public CookieContainer Cookies;
        public string URL;
    }
}
