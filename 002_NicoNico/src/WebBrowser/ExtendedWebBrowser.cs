namespace WebBrowser {
  using System;
  using System.Runtime.InteropServices;
  using System.Windows.Forms;

  /// <summary>
  /// A WebBrowser that raises BeforeNewWindow, with the target URL, before the control opens a new
  /// window. The URL comes from the control's COM event NewWindow3 (DWebBrowserEvents2).
  /// </summary>
  public class ExtendedWebBrowser : System.Windows.Forms.WebBrowser {
    private AxHost.ConnectionPointCookie cookie;

    public event EventHandler BeforeNewWindow;

    protected override void CreateSink() {
      base.CreateSink();
      // No ActiveX control stands behind the browser where there is no COM (Mono).
      if(this.ActiveXInstance != null) {
        this.cookie = new AxHost.ConnectionPointCookie(this.ActiveXInstance, new WebBrowserEvents(this), typeof(DWebBrowserEvents2));
      }
    }

    protected override void DetachSink() {
      if(this.cookie != null) {
        this.cookie.Disconnect();
        this.cookie = null;
      }
      base.DetachSink();
    }

    protected void OnBeforeNewWindow(string url) {
      if(BeforeNewWindow != null) {
        BeforeNewWindow(this, new WebBrowserExtendedNavigatingEventArgs(url));
      }
    }

    [ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface DWebBrowserEvents2 {
      [DispId(273)]
      void NewWindow3([In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object ppDisp, [In, Out] ref bool Cancel, [In] uint dwFlags, [In, MarshalAs(UnmanagedType.BStr)] string bstrUrlContext, [In, MarshalAs(UnmanagedType.BStr)] string bstrUrl);
    }

    [ClassInterface(ClassInterfaceType.None)]
    private class WebBrowserEvents : DWebBrowserEvents2 {
      private ExtendedWebBrowser browser;

      public WebBrowserEvents(ExtendedWebBrowser browser) {
        this.browser = browser;
      }

      public void NewWindow3(ref object ppDisp, ref bool Cancel, uint dwFlags, string bstrUrlContext, string bstrUrl) {
        this.browser.OnBeforeNewWindow(bstrUrl);
      }
    }
  }

  /// <summary>
  /// Carries the URL that a new window was about to open.
  /// </summary>
  public class WebBrowserExtendedNavigatingEventArgs : EventArgs {
    private string url;

    public WebBrowserExtendedNavigatingEventArgs(string url) {
      this.url = url;
    }

    public string Url {
      get { return url; }
    }
  }
}
