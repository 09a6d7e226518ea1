/*
 * Checks that Urlmon.InternetOptionProxy returns 0 for a proxy open type with a bypass list.
 */
using Browser.Boon.Net;
using Xunit;

namespace Tests
{
    public class BrowserTests
    {
        [Fact]
        public void InternetOptionProxySetsAProxyThroughUrlmon()
        {
            Assert.Equal(0, Urlmon.InternetOptionProxy(InternetOpenType.INTERNET_OPEN_TYPE_PROXY, "127.0.0.1:8080", "<local>"));
        }
    }
}
