namespace WebBrowser {
  /// <summary>
  /// Held by Form1; it sets no limit.
  /// </summary>
  public class FreeVersonCheck {
    private static FreeVersonCheck instance = new FreeVersonCheck();

    public static FreeVersonCheck GetInstance() {
      return instance;
    }
  }
}
