/*
 * Tests NicoService against a local HTTP server. StandInFixture starts that server once for the
 * whole class and stops it on dispose. Each service gets a WebProxy that points at the server, so
 * requests to the site's absolute URLs reach it. OneConnection swaps in a raw TCP listener for a
 * single connection when a test needs a response that stalls or breaks partway. Login state and
 * cookies live in each NicoService instance, so tests create fresh services to compare logged-in
 * and anonymous behaviour.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NicoNico.API;
using NicoNico.API.Request;
using StandIn;
using Xunit;

namespace Tests
{
    public class StandInFixture : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS pick a free port, which is read back through Server.Port. The second
        /// argument is the same one ProgramTests varies to drive the start-up check.
        /// </summary>
        public readonly StandInServer Server = new StandInServer(0, "1.0.0.0");

        public StandInFixture()
        {
            Server.Start();
        }

        public NicoService Service()
        {
            // Because of the proxy, every request from this service goes to the fixture's server,
            // whatever host its URL names.
            return new NicoService { WebProxy = new WebProxy("http://127.0.0.1:" + Server.Port) };
        }

        public NicoService LoggedIn()
        {
            NicoService service = Service();
            // The login is asserted here, so a failed login stops the calling test at this point.
            Assert.True(service.Login("taro@example.com", "secret1"));
            return service;
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    public class NicoServiceTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// xUnit creates the fixture once for all tests in this class and disposes it after the
        /// last one, so the tests share one running server.
        /// </summary>
        readonly StandInFixture _fixture;

        public NicoServiceTests(StandInFixture fixture)
        {
            _fixture = fixture;
        }

        // A server for one connection, answered as the test says, where the stand-in answers
        // every request in full.
        static WebProxy OneConnection(Action<Socket> answer)
        {
            // The listener binds an ephemeral port on the loopback address, and the port is read
            // from LocalEndpoint after Start.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The thread runs in the background, so an answer that is still sleeping does not keep
            // the test process alive.
            new Thread(() =>
            {
                // The socket is closed when answer returns. The listener then stops, so it serves
                // exactly one connection.
                using (Socket socket = listener.AcceptSocket()) answer(socket);
                listener.Stop();
            }) { IsBackground = true }.Start();
            return new WebProxy("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
        }

        [Fact]
        public void LoginChecksThePasswordAndKeepsTheSessionCookie()
        {
            NicoService wrong = _fixture.Service();
            // A wrong password makes Login return false. The later VideoInfo call then carries no
            // session and gets no UserId.
            Assert.False(wrong.Login("taro@example.com", "wrong"));
            Assert.False(wrong.VideoInfo("sm9").UserId != null);

            NicoService right = _fixture.LoggedIn();
            // A successful login leaves a user_session cookie for the site in service.Cookie, and
            // its value begins with the user's id.
            Assert.StartsWith("user_session_1001_", right.Cookie.GetCookies(new Uri("http://www.nicovideo.jp/"))["user_session"].Value);
        }

        [Fact]
        public void LoginAsyncRaisesLoginCompleted()
        {
            NicoService service = _fixture.Service();
            LoginCompletedEventArgs done = null;
            var signal = new ManualResetEvent(false);
            // The handler can run on another thread, so it stores the args and sets the signal
            // instead of asserting.
            service.LoginCompleted += (sender, e) => { done = e; signal.Set(); };
            int taskId = service.LoginAsync("hana@example.com", "secret2");
            // The 10-second wait turns a missing event into a failure instead of a hang.
            Assert.True(signal.WaitOne(10000));
            // The completion event's UserState carries the task id that LoginAsync returned.
            Assert.Equal(taskId, (int)done.UserState);
            Assert.True(done.Response.LoggedIn);
            Assert.Equal("1002", done.Response.UserId);
            Assert.True(service.LoggedIn);
        }

        [Fact]
        public void VideoInfoReadsGetflvAndIsClosedWithoutLogin()
        {
            // Without a login, VideoInfo reports the video as Closed instead of throwing.
            Assert.True(_fixture.Service().VideoInfo("sm9").Closed);

            VideoInfoResponse info = _fixture.LoggedIn().VideoInfo("sm9");
            Assert.False(info.Closed);
            Assert.Equal("sm9", info.VideoId);
            Assert.Equal("1173108780", info.ThreadId);
            Assert.Equal("319", info.L);
            Assert.Equal("http://smile-com00.nicovideo.jp/smile?v=sm9", info.FileUrl);
            Assert.Equal("http://msg.nicovideo.jp/10/api/", info.MessageServer);
            Assert.Equal("1001", info.UserId);
            Assert.Equal("taro", info.Nickname);
            Assert.False(info.IsPremium);
            Assert.True(info.Done);
            // AccessTime is stamped in local time when the call is made, and 5 minutes of
            // tolerance absorbs timing.
            Assert.True(Math.Abs((DateTime.Now - info.AccessTime).TotalMinutes) < 5);
        }

        [Fact]
        public void ThumbnailInfoAndHtml()
        {
            NicoService service = _fixture.Service();
            ThumbnailInfoResponse thumb = service.ThumbnailInfo("sm9");
            Assert.Equal("Sample Video", thumb.Title);
            // 5:19 covers minutes and seconds. sm11's 1:02:05 checks that an hour part is read
            // too.
            Assert.Equal(new TimeSpan(0, 5, 19), thumb.Length);
            Assert.Equal(new[] { "sample", "test" }, thumb.Tags);
            Assert.Equal(4, thumb.CommentNum);
            Assert.Equal(new TimeSpan(1, 2, 5), service.ThumbnailInfo("sm11").Length);

            string html = service.ThumbnailHtml("sm10");
            Assert.Contains("<a href=\"http://www.nicovideo.jp/watch/sm10\">Second Video</a>", html);
            // The HTML shows sm10's length in the m:ss form, 1:05.
            Assert.Contains("1:05", html);
        }

        [Fact]
        public void UnknownVideoIdFailsAndTheServiceGoesOn()
        {
            NicoService service = _fixture.Service();
            // Any exception type is accepted from ThumbnailInfo. ThumbnailHtml must throw a
            // WebException, and its response is closed to free the connection.
            Assert.ThrowsAny<Exception>(() => service.ThumbnailInfo("sm0"));
            Assert.Throws<WebException>(() => service.ThumbnailHtml("sm0")).Response.Close();
            // A later good request still works after both failures.
            Assert.Equal("Sample Video", service.ThumbnailInfo("sm9").Title);
        }

        [Fact]
        public void CancelledCallLeavesTheServiceUsable()
        {
            NicoService service = _fixture.Service();
            var accepted = new ManualResetEvent(false);
            // This server accepts the connection and then stays silent for 10 seconds, so the
            // synchronous call blocks waiting for a response.
            service.WebProxy = OneConnection(socket => { accepted.Set(); Thread.Sleep(10000); });
            var call = new Thread(() => service.ThumbnailInfo("sm9"));
            call.Start();
            // Waiting for the accept makes sure the request is in flight before CancelAsync runs.
            Assert.True(accepted.WaitOne(10000));
            service.CancelAsync(0);
            // The call thread must end within 10 seconds, so CancelAsync(0) has to end the blocked
            // synchronous call.
            Assert.True(call.Join(10000));

            // The fixture's proxy is restored, and the same service instance must then complete a
            // normal call.
            service.WebProxy = _fixture.Service().WebProxy;
            Assert.Equal("Sample Video", service.ThumbnailInfo("sm9").Title);
        }

        [Fact]
        public void GetCommentSendsWhenAndResFromAndKeepsThem()
        {
            NicoService service = _fixture.LoggedIn();
            VideoInfoResponse info = service.VideoInfo("sm9");

            // With when 0 and res_from -2, the response holds the last comments: number 3 and
            // "bye", but not the earlier "hello".
            GetCommentResponse last = service.GetComment(info, 0, -2);
            Assert.Equal(-2, last.ResFrom);
            Assert.DoesNotContain("hello", last.Comment);
            Assert.Contains("no=\"3\"", last.Comment);
            Assert.Contains(">bye</chat>", last.Comment);

            // A nonzero when is echoed back with ResFrom, and the comments returned change to
            // include "hello" and exclude "first!" and "nice".
            GetCommentResponse before = service.GetComment(info, 1200000150, 2);
            Assert.Equal(1200000150, before.When);
            Assert.Equal(2, before.ResFrom);
            Assert.Contains(">hello</chat>", before.Comment);
            Assert.DoesNotContain("first!", before.Comment);
            Assert.DoesNotContain("nice", before.Comment);
        }

        [Fact]
        public void DownloadNeedsTheCookieFromTheWatchPage()
        {
            NicoService service = _fixture.LoggedIn();
            VideoInfoResponse info = service.VideoInfo("sm10");
            string path = Path.GetTempFileName();

            // A separately logged-in service that never opened the watch page is refused the file
            // with a WebException. Its response is closed so its connection is released.
            Assert.Throws<WebException>(() => _fixture.LoggedIn().DownloadFile(info.FileUrl, path)).Response.Close();

            // Each call closes its response, so repeated calls keep a connection to the host free.
            Task<DownloadCookieResponse> watched = Task.Run(() =>
            {
                // The calls run on a task with a 20-second wait, so a call stuck waiting for a
                // held connection fails the test instead of hanging it.
                for (int i = 0; i < 2; i++) service.DownloadCookie("http://www.nicovideo.jp/watch/sm10");
                return service.DownloadCookie("http://www.nicovideo.jp/watch/sm10");
            });
            Assert.True(watched.Wait(20000));
            DownloadCookieResponse cookie = watched.Result;
            // The watch page sets a nicohistory cookie whose value starts with the video id and an
            // encoded colon.
            Assert.StartsWith("sm10%3A", cookie.Cookies.GetCookies(new Uri("http://www.nicovideo.jp/"))["nicohistory"].Value);

            DownloadFileResponse file = service.DownloadFile(info.FileUrl, path);
            // Size and Download both equal the full 2048 bytes.
            Assert.Equal(2048, file.Size);
            Assert.Equal(2048, file.Download);
            byte[] data = File.ReadAllBytes(path);
            Assert.Equal(2048, data.Length);
            // This checks the served byte pattern at one offset: 100 * 31 + 4 = 3104, whose low
            // byte is 32.
            Assert.Equal(unchecked((byte)(100 * 31 + 4)), data[100]);
            File.Delete(path);
        }

        [Fact]
        public void DownloadFileAsyncReportsProgressAndCanBeCancelled()
        {
            NicoService service = _fixture.LoggedIn();
            VideoInfoResponse info = service.VideoInfo("sm9");
            // The watch page is fetched first because, as DownloadNeedsTheCookieFromTheWatchPage
            // shows, the file is refused without its cookie.
            service.DownloadCookie("http://www.nicovideo.jp/watch/sm9");
            string path = Path.GetTempFileName();

            long progressed = 0;
            DownloadFileCompletedEventArgs done = null;
            var signal = new ManualResetEvent(false);
            // Progress events arrive on another thread, so the latest Download count is stored
            // with Interlocked.
            service.DownloadFileProgress += (sender, e) => Interlocked.Exchange(ref progressed, e.Response.Download);
            service.DownloadFileCompleted += (sender, e) => { done = e; signal.Set(); };

            service.DownloadFileAsync(info.FileUrl, path, 0);
            Assert.True(signal.WaitOne(20000));
            Assert.Null(done.Error);
            // After an uncancelled run, the final progress count, the response's Download and the
            // file length all equal the full 300000 bytes.
            Assert.Equal(300000, done.Response.Download);
            Assert.Equal(300000, Interlocked.Read(ref progressed));
            Assert.Equal(300000, new FileInfo(path).Length);

            // The signal and progress are reset so the second download's completion and first
            // progress can be seen on their own.
            signal.Reset();
            Interlocked.Exchange(ref progressed, 0);
            int taskId = service.DownloadFileAsync(info.FileUrl, path, 0);
            // The loop spins up to 5000 short sleeps until progress appears, so the cancel lands
            // mid-transfer, not before the request starts.
            for (int wait = 0; wait < 5000 && Interlocked.Read(ref progressed) == 0; wait++) Thread.Sleep(1);
            // Cancelling by the id that DownloadFileAsync returned raises DownloadFileCompleted
            // with Cancelled set and leaves a partial file.
            service.CancelAsync(taskId);
            Assert.True(signal.WaitOne(20000));
            Assert.True(done.Cancelled);
            Assert.True(new FileInfo(path).Length < 300000);
            File.Delete(path);
        }

        [Fact]
        public void DownloadFileFailsWhenTheConnectionIsLostOnTheWay()
        {
            NicoService service = _fixture.Service();
            service.WebProxy = OneConnection(socket =>
            {
                var request = new StringBuilder();
                var buffer = new byte[4096];
                // The loop reads until the blank line that ends the request headers, so the reply
                // is sent only after the whole request has arrived.
                while (!request.ToString().Contains("\r\n\r\n"))
                    request.Append(Encoding.ASCII.GetString(buffer, 0, socket.Receive(buffer)));
                // The headers promise 100000 bytes, but only 1000 follow.
                socket.Send(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 100000\r\n\r\n"));
                socket.Send(new byte[1000]);
                // Closed with a reset once the client reads the body.
                Thread.Sleep(500);
                // A linger time of zero makes the close done by using send a reset rather than a
                // normal shutdown, so the client's read fails.
                socket.LingerState = new LingerOption(true, 0);
            });
            string path = Path.GetTempFileName();
            Task download = Task.Run(() => service.DownloadFile("http://smile-com00.nicovideo.jp/smile?v=sm9", path));
            // Wait wraps the task's exception in an AggregateException, and its inner exception
            // must be the WebException from DownloadFile.
            Assert.IsType<WebException>(Assert.Throws<AggregateException>(() => download.Wait(20000)).InnerException);
            File.Delete(path);
        }

        [Fact]
        public void SetCookieCarriesASessionToAnotherService()
        {
            string session = _fixture.LoggedIn().Cookie.GetCookies(new Uri("http://www.nicovideo.jp/"))["user_session"].Value;
            NicoService service = _fixture.Service();
            // Only the session value travels, as a cookie header string. The extra "flag" item,
            // which has no value, must not stop it from being applied.
            service.SetCookie("user_session=" + session + "; flag");
            // The second service sees user 1001's id, so the copied cookie logged it in.
            Assert.Equal("1001", service.VideoInfo("sm9").UserId);
        }
    }
}
