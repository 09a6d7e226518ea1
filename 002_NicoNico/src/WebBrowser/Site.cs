namespace WebBrowser {
  using System.Collections;

  /// <summary>
  /// The request lists of the sites, by site name.
  /// </summary>
  public class Site {
    private static Site instance = new Site();
    private Hashtable sites = new Hashtable();

    public static Site GetInstance() {
      return instance;
    }

    public void setRequestArrayList(string siteName, ArrayList requestArrayList) {
      sites[siteName] = requestArrayList;
    }

    /// <summary>
    /// Returns a new list, so a caller that clears it leaves the site's own list as it is.
    /// </summary>
    public ArrayList getRequestArrayList(string siteName) {
      ArrayList list = (ArrayList)sites[siteName];
      return list == null ? new ArrayList() : new ArrayList(list);
    }
  }
}
