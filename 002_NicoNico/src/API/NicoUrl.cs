namespace NicoNico.API
{
  /// <summary>
  /// ニコニコ動画の URL 集です。
  /// </summary>
  public abstract class NicoUrl
  {
    /// <summary>
    /// Consts are copied into calling assemblies at build time, so changing a value here needs
    /// those callers rebuilt. WatchReferer, LoginReferer, ThumbnailInfoReferer and
    /// ThumbnailHtmlReferer repeat this address as literals instead of referring to it, so changing
    /// it leaves them unchanged.
    /// </summary>
    public const string TopPage = "http://www.nicovideo.jp/";
    /// <summary>
    /// GetCommentReferer and PostCommentReferer repeat this address, including its ts query value,
    /// as separate literals, so any change here must be copied to them by hand.
    /// </summary>
    public const string NicoPlayer = "http://www.nicovideo.jp/swf/nicoplayer.swf?ts=1219993455";

    /// <summary>
    /// 動画を読み込むためのページです。
    /// </summary>
    public const string Watch = "http://www.nicovideo.jp/watch/{0}";

    /// <summary>
    /// 移動前の URL から送られる情報
    /// </summary>
    public const string WatchReferer = "http://www.nicovideo.jp/";

    /// <summary>
    /// ログインのための URL です。
    /// </summary>
    public const string Login = "https://secure.nicovideo.jp/secure/login";

    /// <summary>
    /// 移動前の URL から送られる情報
    /// </summary>
    public const string LoginReferer = "http://www.nicovideo.jp/";

    /// <summary>
    /// 動画のサムネイル情報を取得するための URL です。
    /// </summary>
    public const string ThumbnailInfo = "http://www.nicovideo.jp/api/getthumbinfo/{0}";
    
    /// <summary>
    /// 移動前の URL から送られる情報
    /// </summary>
    public const string ThumbnailInfoReferer = "http://www.nicovideo.jp/";

    /// <summary>
    /// 動画のサムネイルと各情報を取得するための URL です。
    /// </summary>
    public const string ThumbnailHtml = "http://www.nicovideo.jp/thumb/{0}";
    
    /// <summary>
    /// 移動前の URL から送られる情報
    /// </summary>
    public const string ThumbnailHtmlReferer = "http://www.nicovideo.jp/";

    /// <summary>
    /// コメントサーバー情報及び視聴用の URL を取得するための URL です。
    /// </summary>
    public const string GetFlv = "http://www.nicovideo.jp/api/getflv/{0}";

    /// <summary>
    /// 移動前の URL から送られる情報
    /// </summary>
    public const string GetFlvReferer = "http://www.nicovideo.jp/watch/{0}";

    /// <summary>
    /// コメントを取得するための URL です。
    /// </summary>
    public const string GetComment = "http://msg.nicovideo.jp/{0}/api";
    
    /// <summary>
    /// 移動前の URL から送られる情報
    /// </summary>
    public const string GetCommentReferer = "http://www.nicovideo.jp/swf/nicoplayer.swf?ts=1219993455";

    /// <summary>
    /// コメント送信用キーを取得するための URL です。
    /// </summary>
    public const string PostComment = "http://www.nicovideo.jp/api/getpostkey?thread={0}&block_no={1}";
    
    /// <summary>
    /// 移動前の URL から送られる情報
    /// </summary>
    public const string PostCommentReferer = "http://www.nicovideo.jp/swf/nicoplayer.swf?ts=1219993455";
  }
}
