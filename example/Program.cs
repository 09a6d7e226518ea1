// The library example: NicoService against the stand-in server, whose address is the first
// argument (http://127.0.0.1:PORT).
using System;
using System.IO;
using System.Net;
using System.Threading;
using Browser.Boon.Net;
using NicoNico.API;
using NicoNico.API.Request;

class Program
{
    static void Main(string[] args)
    {
        // Every later call goes through the proxy named by args[0], so the program needs that
        // argument.
        var nico = new NicoService { WebProxy = new WebProxy(args[0]) };

        // Login runs first because the getflv answer that VideoInfo reads is refused unless a
        // user_session cookie is present.
        Console.WriteLine("Login: " + nico.Login("taro@example.com", "secret1"));

        VideoInfoResponse video = nico.VideoInfo("sm9");
        Console.WriteLine("VideoInfo: thread " + video.ThreadId + ", " + video.L + " s, file " + video.FileUrl + ", message server " + video.MessageServer);

        ThumbnailInfoResponse thumb = nico.ThumbnailInfo("sm9");
        Console.WriteLine("ThumbnailInfo: " + thumb.Title + ", " + thumb.Length + ", tags " + string.Join(" ", thumb.Tags));

        Console.WriteLine("ThumbnailHtml: " + nico.ThumbnailHtml("sm9"));

        GetCommentResponse comments = nico.GetComment(video, 0, -2);
        Console.WriteLine("GetComment (res_from " + comments.ResFrom + "): " + comments.Comment);

        // The file host refuses a download that lacks the nicohistory cookie this watch page sets.
        // That is why this call comes before both downloads.
        DownloadCookieResponse cookie = nico.DownloadCookie("http://www.nicovideo.jp/watch/sm9");
        Console.WriteLine("DownloadCookie: " + cookie.Cookies.GetCookieHeader(new Uri("http://www.nicovideo.jp/")));

        string path = Path.Combine(Path.GetTempPath(), "sm9.flv");
        DownloadFileResponse file = nico.DownloadFile(video.FileUrl, path);
        Console.WriteLine("DownloadFile: " + file.Download + " of " + file.Size + " bytes to " + file.FilePath);

        // The handlers are attached before DownloadFileAsync starts, so no event is missed. The
        // main thread then blocks until the completed handler sets this event.
        var done = new ManualResetEvent(false);
        nico.DownloadFileProgress += (sender, e) => Console.WriteLine("  progress " + e.Response.Download);
        nico.DownloadFileCompleted += (sender, e) => { Console.WriteLine("DownloadFileAsync: " + e.Response.Download + " bytes"); done.Set(); };
        nico.DownloadFileAsync(video.FileUrl, path, 50);
        done.WaitOne();
        // Both downloads write the same path. The file is removed only after the asynchronous
        // download has finished.
        File.Delete(path);

        Console.WriteLine("Urlmon.InternetOptionProxy (set): " + Urlmon.InternetOptionProxy(InternetOpenType.INTERNET_OPEN_TYPE_PROXY, "127.0.0.1:8080", "<local>"));
        // Passing the direct type undoes the proxy set by the call above, so the run ends without
        // a proxy.
        Console.WriteLine("Urlmon.InternetOptionProxy (clear): " + Urlmon.InternetOptionProxy(InternetOpenType.INTERNET_OPEN_TYPE_DIRECT));
    }
}
