// STAND-IN: a small replacement, for this machine's runs and tests, for the servers that the
// program and its API library talk to and that cannot be had here: the maker's app server
// (app-host.example: /nico/check.php, /nico/top.php, /afi2.php) and the video site's hosts
// (www.nicovideo.jp getflv / getthumbinfo / thumb / watch, the message server and the video file
// host named by getflv, and the login at secure.nicovideo.jp over TLS). It listens on 127.0.0.1
// as an HTTP proxy (absolute-URL requests, and CONNECT for https), so the code's own URLs reach
// it through http_proxy or VideoService.WebProxy. Its answers are computed from data.txt and the
// request. Start: StandInServer.exe <port> [version | -1]
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Web;

namespace StandIn
{
    public class StandInServer
    {
        class Account { public string Mail, Password, UserId, Nickname, Premium; }
        class Video { public string Id, Title, Description, ThreadId, UploaderId, FirstRetrieve, Tags; public int Length, Views, Mylists, Size; }
        class Comment { public string ThreadId, UserId, Text; public long Date; public int Vpos; }
        class Reply { public int Status = 200; public string Type = "text/html; charset=utf-8"; public byte[] Body = new byte[0]; public List<string> Headers = new List<string>(); }

        const string SecureHost = "secure.nicovideo.jp";
        const string MessageServer = "http://msg.nicovideo.jp/10/api/";
        const string FileHost = "smile-com00.nicovideo.jp";

        readonly TcpListener _listener;
        readonly string _version;
        readonly List<Account> _accounts = new List<Account>();
        readonly List<Video> _videos = new List<Video>();
        readonly List<Comment> _comments = new List<Comment>();
        readonly Dictionary<string, Account> _sessions = new Dictionary<string, Account>();
        readonly X509Certificate2 _certificate;

        /// <param name="version">What check.php answers: the current version, or "-1" to refuse.</param>
        public StandInServer(int port, string version)
        {
            _version = version;
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string line in File.ReadAllLines(Path.Combine(dir, "data.txt")))
            {
                string[] f = line.Split('\t');
                if (f[0] == "account")
                    _accounts.Add(new Account { Mail = f[1], Password = f[2], UserId = f[3], Nickname = f[4], Premium = f[5] });
                else if (f[0] == "video")
                    _videos.Add(new Video { Id = f[1], Title = f[2], Description = f[3], Length = int.Parse(f[4]), ThreadId = f[5], UploaderId = f[6], FirstRetrieve = f[7], Views = int.Parse(f[8]), Mylists = int.Parse(f[9]), Size = int.Parse(f[10]), Tags = f[11] });
                else if (f[0] == "comment")
                    _comments.Add(new Comment { ThreadId = f[1], Date = long.Parse(f[2]), UserId = f[3], Vpos = int.Parse(f[4]), Text = f[5] });
            }
            _certificate = LoadCertificate(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "stand-in-server"));
            _listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

        public static void Main(string[] args)
        {
            var server = new StandInServer(int.Parse(args[0]), args.Length > 1 ? args[1] : "1.0.0.0");
            server.Start();
            Console.WriteLine("stand-in server listening on 127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = _listener.AcceptTcpClient(); }
                    catch (Exception) { return; }
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Stop();
        }

        // The certificate for the login host is made with openssl on first use and trusted for
        // Mono with cert-sync --user, which keeps only the certificates of the file it is given: so
        // all runs share one certificate in the user's folder.
        static X509Certificate2 LoadCertificate(string dir)
        {
            Directory.CreateDirectory(dir);
            string pfx = Path.Combine(dir, SecureHost + ".pfx");
            if (!File.Exists(pfx))
            {
                string key = Path.Combine(dir, SecureHost + ".key"), pem = Path.Combine(dir, SecureHost + ".pem");
                // The certificate is self-signed, unlike the real login host's. Clients accept it
                // only where this certificate was added to their trust store.
                Run("openssl", "req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=" + SecureHost + " -addext subjectAltName=DNS:" + SecureHost + " -keyout \"" + key + "\" -out \"" + pem + "\"");
                Run("openssl", "pkcs12 -export -in \"" + pem + "\" -inkey \"" + key + "\" -out \"" + pfx + "\" -passout pass: -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
                Run("cert-sync", "--quiet --user \"" + pem + "\"");
            }
            return new X509Certificate2(pfx, "");
        }

        static void Run(string file, string arguments)
        {
            var info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process process = Process.Start(info))
            {
                process.StandardOutput.ReadToEnd();
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0) throw new InvalidOperationException(file + " failed");
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    Stream stream = client.GetStream();
                    string[] request = ReadLine(stream).Split(' ');
                    Dictionary<string, string> headers = ReadHeaders(stream);
                    if (request[0] == "CONNECT")
                    {
                        Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
                        var ssl = new SslStream(stream);
                        ssl.AuthenticateAsServer(_certificate, false, SslProtocols.Tls12, false);
                        string host = request[1].Split(':')[0];
                        stream = ssl;
                        request = ReadLine(stream).Split(' ');
                        headers = ReadHeaders(stream);
                        request[1] = "https://" + host + request[1];
                    }
                    string body = "";
                    if (headers.ContainsKey("content-length"))
                    {
                        byte[] data = new byte[int.Parse(headers["content-length"])];
                        for (int read = 0; read < data.Length; )
                            read += stream.Read(data, read, data.Length - read);
                        body = Encoding.UTF8.GetString(data);
                    }
                    Reply reply = Answer(new Uri(request[1]), headers, body);
                    var head = new StringBuilder();
                    head.Append("HTTP/1.1 " + reply.Status + " " + (reply.Status == 200 ? "OK" : "Error") + "\r\n");
                    // Each connection answers exactly one request and then closes, with no
                    // keep-alive.
                    head.Append("Content-Type: " + reply.Type + "\r\nContent-Length: " + reply.Body.Length + "\r\nConnection: close\r\nProxy-Connection: close\r\n");
                    foreach (string header in reply.Headers) head.Append(header + "\r\n");
                    head.Append("\r\n");
                    Write(stream, Encoding.ASCII.GetBytes(head.ToString()));
                    // The file body goes out in small pieces, so a download has progress to report
                    // and can be cancelled on the way.
                    for (int sent = 0; sent < reply.Body.Length; sent += 16384)
                    {
                        stream.Write(reply.Body, sent, Math.Min(16384, reply.Body.Length - sent));
                        if (reply.Body.Length > 16384) Thread.Sleep(5);
                    }
                    stream.Flush();
                }
                catch (Exception)
                {
                }
            }
        }

        Reply Answer(Uri url, Dictionary<string, string> headers, string body)
        {
            var query = HttpUtility.ParseQueryString(url.Query);
            Dictionary<string, string> cookies = Cookies(headers);
            string path = url.AbsolutePath;
            string last = path.Substring(path.LastIndexOf('/') + 1);
            Video video = _videos.FirstOrDefault(v => v.Id == last);
            Account user = null;
            if (cookies.ContainsKey("user_session")) lock (_sessions) _sessions.TryGetValue(cookies["user_session"], out user);

            switch (url.Host + path.Substring(0, path.Length - last.Length))
            {
                case "app-host.example/nico/":
                    if (last == "check.php") return Text(_version, "text/plain; charset=shift_jis");
                    return Text("<html><body><h1>ニコニコ動画コンテンツツール</h1><p>version " + HttpUtility.HtmlEncode(query["version"]) + "</p></body></html>");
                case "app-host.example/":
                    return Text("<html><body></body></html>");
                case SecureHost + "/secure/":
                    return Login(last, HttpUtility.ParseQueryString(body));
                case "www.nicovideo.jp/api/getflv/":
                    if (video == null) return Text("error=invalid_v1&done=true", "text/plain");
                    if (user == null) return Text("closed=1&done=true", "text/plain");
                    return Text("thread_id=" + video.ThreadId + "&l=" + video.Length
                        + "&url=" + HttpUtility.UrlEncode("http://" + FileHost + "/smile?v=" + video.Id)
                        + "&link=" + HttpUtility.UrlEncode("http://www.smilevideo.jp/view/" + video.Id + "/" + user.UserId)
                        + "&ms=" + HttpUtility.UrlEncode(MessageServer) + "&user_id=" + user.UserId + "&is_premium=" + user.Premium
                        + "&nickname=" + HttpUtility.UrlEncode(user.Nickname) + "&time=" + Now() + "&done=true", "text/plain");
                case "www.nicovideo.jp/api/getthumbinfo/":
                    return Text(ThumbInfo(video), "text/xml; charset=utf-8");
                case "www.nicovideo.jp/thumb/":
                    if (video == null) return new Reply { Status = 404 };
                    return Text("<html><body><div class=\"thumb\"><a href=\"http://www.nicovideo.jp/watch/" + video.Id + "\">"
                        + HttpUtility.HtmlEncode(video.Title) + "</a><span class=\"length\">" + Length(video) + "</span></div></body></html>");
                case "www.nicovideo.jp/watch/":
                    if (video == null) return new Reply { Status = 404 };
                    Reply watch = Text("<html><body><h1>" + HttpUtility.HtmlEncode(video.Title) + "</h1></body></html>");
                    watch.Headers.Add("Set-Cookie: nicohistory=" + video.Id + "%3A" + Now() + "; path=/; domain=.nicovideo.jp");
                    return watch;
                case "msg.nicovideo.jp/10/api/":
                    return Text(Comments(body), "text/xml; charset=utf-8");
                case FileHost + "/":
                    video = _videos.FirstOrDefault(v => v.Id == query["v"]);
                    // The file is served only to a client that watched the video (nicohistory).
                    if (video == null || !cookies.ContainsKey("nicohistory") || !cookies["nicohistory"].StartsWith(video.Id + "%3A"))
                        return new Reply { Status = 403 };
                    return new Reply { Type = "video/flv", Body = FileBytes(video) };
            }
            return new Reply { Status = 404 };
        }

        // The login takes the mail address and password from the POSTed form, not from the URL.
        Reply Login(string page, System.Collections.Specialized.NameValueCollection form)
        {
            if (page != "login") return Text("<html><body><form action=\"login\" method=\"post\"><input id=\"mail\"><input id=\"password\" type=\"password\"></form></body></html>");
            Account account = _accounts.FirstOrDefault(a => a.Mail == form["mail"] && a.Password == form["password"]);
            Reply reply = Text("");
            if (account == null)
            {
                reply.Headers.Add("x-niconico-authflag: 0");
                return reply;
            }
            string session = "user_session_" + account.UserId + "_" + Guid.NewGuid().ToString("N");
            lock (_sessions) _sessions[session] = account;
            reply.Headers.Add("x-niconico-authflag: 1");
            reply.Headers.Add("x-niconico-id: " + account.UserId);
            reply.Headers.Add("Set-Cookie: user_session=" + session + "; path=/; domain=.nicovideo.jp");
            return reply;
        }

        string ThumbInfo(Video video)
        {
            if (video == null)
                return "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<nicovideo_thumb_response status=\"fail\"><error><code>NOT_FOUND</code><description>not found or invalid</description></error></nicovideo_thumb_response>";
            var list = _comments.Where(c => c.ThreadId == video.ThreadId).ToList();
            var xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<nicovideo_thumb_response status=\"ok\"><thumb>");
            xml.Append("<video_id>" + video.Id + "</video_id><title>" + HttpUtility.HtmlEncode(video.Title) + "</title>");
            xml.Append("<description>" + HttpUtility.HtmlEncode(video.Description) + "</description>");
            xml.Append("<thumbnail_url>http://tn-skr.smilevideo.jp/smile?i=" + video.Id.Substring(2) + "</thumbnail_url>");
            xml.Append("<first_retrieve>" + video.FirstRetrieve + "</first_retrieve><length>" + Length(video) + "</length>");
            xml.Append("<view_counter>" + video.Views + "</view_counter><comment_num>" + list.Count + "</comment_num><mylist_counter>" + video.Mylists + "</mylist_counter>");
            xml.Append("<last_res_body>" + HttpUtility.HtmlEncode(string.Join(" ", list.Select(c => c.Text).Reverse().Take(3))) + "</last_res_body>");
            xml.Append("<watch_url>http://www.nicovideo.jp/watch/" + video.Id + "</watch_url><thumb_type>video</thumb_type><tags domain=\"jp\">");
            foreach (string tag in video.Tags.Split(' ')) xml.Append("<tag>" + HttpUtility.HtmlEncode(tag) + "</tag>");
            xml.Append("</tags></thumb></nicovideo_thumb_response>");
            return xml.ToString();
        }

        // Answers a comment packet: the comments of the thread up to "when" (when given), the last
        // -res_from of them for a negative res_from, or those numbered from res_from on.
        string Comments(string packet)
        {
            var thread = System.Xml.Linq.XElement.Parse(packet).Element("thread");
            string threadId = (string)thread.Attribute("thread");
            long when = thread.Attribute("when") == null ? long.MaxValue : (long)thread.Attribute("when");
            int resFrom = (int)thread.Attribute("res_from");
            var all = _comments.Where(c => c.ThreadId == threadId).ToList();
            var numbered = all.Select((c, i) => new { No = i + 1, Comment = c }).Where(n => n.Comment.Date <= when).ToList();
            var chosen = resFrom < 0 ? numbered.Skip(Math.Max(0, numbered.Count + resFrom)) : numbered.Where(n => n.No >= resFrom);
            var xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><packet>");
            xml.Append("<thread resultcode=\"" + (all.Count > 0 ? 0 : 1) + "\" thread=\"" + threadId + "\" last_res=\"" + all.Count + "\" ticket=\"0x" + threadId.GetHashCode().ToString("x8") + "\" server_time=\"" + Now() + "\"/>");
            foreach (var n in chosen)
                xml.Append("<chat thread=\"" + threadId + "\" no=\"" + n.No + "\" vpos=\"" + n.Comment.Vpos + "\" date=\"" + n.Comment.Date + "\" user_id=\"" + n.Comment.UserId + "\">" + HttpUtility.HtmlEncode(n.Comment.Text) + "</chat>");
            xml.Append("</packet>");
            return xml.ToString();
        }

        /// <summary>
        /// The file host here serves a generated byte pattern of the listed size, not a playable
        /// video as the real host does.
        /// </summary>
        static byte[] FileBytes(Video video)
        {
            byte[] data = new byte[video.Size];
            for (int i = 0; i < data.Length; i++) data[i] = (byte)(i * 31 + video.Id.Length);
            return data;
        }

        static string Length(Video video)
        {
            return (video.Length / 60) + ":" + (video.Length % 60).ToString("00");
        }

        static long Now()
        {
            return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        static Reply Text(string text, string type = "text/html; charset=utf-8")
        {
            return new Reply { Type = type, Body = Encoding.UTF8.GetBytes(text) };
        }

        static Dictionary<string, string> Cookies(Dictionary<string, string> headers)
        {
            var cookies = new Dictionary<string, string>();
            if (!headers.ContainsKey("cookie")) return cookies;
            foreach (string part in headers["cookie"].Split(';'))
            {
                int equals = part.IndexOf('=');
                if (equals > 0) cookies[part.Substring(0, equals).Trim()] = part.Substring(equals + 1).Trim();
            }
            return cookies;
        }

        static Dictionary<string, string> ReadHeaders(Stream stream)
        {
            var headers = new Dictionary<string, string>();
            for (string line = ReadLine(stream); line.Length > 0; line = ReadLine(stream))
            {
                int colon = line.IndexOf(':');
                headers[line.Substring(0, colon).Trim().ToLowerInvariant()] = line.Substring(colon + 1).Trim();
            }
            return headers;
        }

        static string ReadLine(Stream stream)
        {
            var line = new List<byte>();
            for (int b = stream.ReadByte(); b != '\n'; b = stream.ReadByte())
            {
                if (b < 0) throw new EndOfStreamException();
                if (b != '\r') line.Add((byte)b);
            }
            return Encoding.UTF8.GetString(line.ToArray());
        }

        static void Write(Stream stream, byte[] data)
        {
            stream.Write(data, 0, data.Length);
        }
    }
}
