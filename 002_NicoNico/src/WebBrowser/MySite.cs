namespace WebBrowser {
  using System.Collections;
  using System.IO;
  using System.Text;

  /// <summary>
  /// Reads the site definition file site.txt (UTF-8, one step a line, tab-separated: site name,
  /// METHOD, GET_URL, USE_BASE64, POST_LOGINNAME, POST_PASSWORD, POST_BUTTON_NAME, POST_FORM_NUM)
  /// and hands each site's steps to Site.
  /// </summary>
  public class MySite {
    private const string FileName = "site.txt";
    private static MySite instance = new MySite();
    public bool siteCheck = false;

    public static MySite GetInstance() {
      return instance;
    }

    public void Load() {
      Hashtable sites = new Hashtable();
      foreach(string line in File.ReadAllLines(FileName, Encoding.UTF8)) {
        string[] f = line.Split('\t');
        if(f.Length < 8) {
          continue;
        }
        if(!sites.ContainsKey(f[0])) {
          sites[f[0]] = new ArrayList();
        }
        ((ArrayList)sites[f[0]]).Add(new Request(f[1], f[2], f[3], f[4], f[5], f[6], f[7]));
      }
      foreach(DictionaryEntry site in sites) {
        Site.GetInstance().setRequestArrayList((string)site.Key, (ArrayList)site.Value);
      }
    }
  }
}
