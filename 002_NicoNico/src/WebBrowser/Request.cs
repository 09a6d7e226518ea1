/*
 * Holds one request step. The constructor stores seven strings and the getters return them
 * unchanged, with no parsing or checks. Flags such as the Base64 one therefore stay strings, and
 * any field may be null.
 */
namespace WebBrowser {
  /// <summary>
  /// One step of a site's request list.
  /// </summary>
  public class Request {
    private string method;
    private string getUrl;
    private string useBase64;
    private string postLoginName;
    private string postPassword;
    private string postButtonName;
    private string postFormNum;

    /// <summary>
    /// All arguments are strings, so a call that swaps two of them still compiles. Callers must
    /// keep this exact order.
    /// </summary>
    public Request(string method, string getUrl, string useBase64, string postLoginName, string postPassword, string postButtonName, string postFormNum) {
      this.method = method;
      this.getUrl = getUrl;
      this.useBase64 = useBase64;
      this.postLoginName = postLoginName;
      this.postPassword = postPassword;
      this.postButtonName = postButtonName;
      this.postFormNum = postFormNum;
    }

    public string getMETHOD() { return method; }
    public string getGET_URL() { return getUrl; }
    public string getUSE_BASE64() { return useBase64; }
    public string getPOST_LOGINNAME() { return postLoginName; }
    public string getPOST_PASSWORD() { return postPassword; }
    public string getPOST_BUTTON_NAME() { return postButtonName; }
    public string getPOST_FORM_NUM() { return postFormNum; }
  }
}
