/*
 * Hosts an embedded browser that logs in to a video site, opens its search, ranking, new-arrival
 * and history pages, and turns the listing on the current page into small HTML files. Every
 * navigation button disables the controls and sets IsSearch, and webBrowser1_DocumentCompleted
 * re-enables them once the page has fully loaded. The same handler copies the page text into
 * html_base and url, which the search, login, next and content-creation code read afterwards.
 * Login runs as a chain: autoWeb sends the first request of a site's request list. Each later
 * completed page load calls doAutoWeb for the next request while IsLogin is true. createContents
 * writes its files to config.temp_baseDir, shows them through SettingForm3, then deletes that
 * directory.
 */
namespace WebBrowser {
  using System;
  using System.Collections;
  using System.ComponentModel;
  using System.Text;
  using System.IO;
  using System.Net;
  using System.Resources;
  using System.Windows.Forms;
  using System.Threading;
  using System.Web;
  using System.Text.RegularExpressions;

  public class Form1 : System.Windows.Forms.Form {
    /// <summary>
    /// Loaded in Form1_Load; its siteCheck flag is read and reset by WebBrowser1_NewWindow.
    /// </summary>
    private MySite mySite = MySite.GetInstance();
    /// <summary>
    /// Qualified with global:: because inside a Form the bare name Site binds to the inherited
    /// Component.Site property rather than this class; it supplies the ordered request list for a
    /// site name.
    /// </summary>
    private Site site = global::WebBrowser.Site.GetInstance();
    private FreeVersonCheck free = FreeVersonCheck.GetInstance();
    /// <summary>
    /// Copied in autoWeb and typed into the login form's fields by the POST2 step of doAutoWeb.
    /// </summary>
    private string loginName = "";
    private string password = "";
    /// <summary>
    /// Index of the next request to send; doAutoWeb increments it after each request, and the
    /// sequence ends when it reaches requestArrayList.Count.
    /// </summary>
    private int RequestCount = 0;
    /// <summary>
    /// The progress bar is advanced only while this is true; autoWeb sets it and the finishing or
    /// failing branch of doAutoWeb clears it.
    /// </summary>
    private bool IsStart = false;
    private int ClickCount = 0;
    private ArrayList requestArrayList = new ArrayList();
    /// <summary>
    /// Set by IsCheck when the server's version string differs from config.version; Form1_Load then
    /// skips its normal start-up sound.
    /// </summary>
    private bool IsOsirase = false;
    private Config config = Config.GetInstance();
    /// <summary>
    /// True until the first new-window request; while true, webBrowser1_BeforeNewWindow also
    /// switches config.IsOpenEvent on.
    /// </summary>
    private bool IsInit = true;
    private Sound sound = Sound.GetInstance();
    /// <summary>
    /// While true, every completed page load advances the login sequence by calling doAutoWeb.
    /// </summary>
    private bool IsLogin = false;
    /// <summary>
    /// The search keyword with the characters a Windows file name cannot hold removed; shown in the
    /// result message and passed to SettingForm3.
    /// </summary>
    private string keyword_dir = "";
    internal string base_dir = "contents";
    /// <summary>
    /// Trimmed text of the last fully loaded page. Checked for the logout link to decide whether
    /// the user is logged in, and scanned for listing markers.
    /// </summary>
    private string html_base = "";
    /// <summary>
    /// Address of the last loaded page; createContents takes the page number from the text after
    /// "page=".
    /// </summary>
    private string url = "";
    /// <summary>
    /// Target URL captured by webBrowser1_BeforeNewWindow for WebBrowser1_NewWindow to open in this
    /// browser.
    /// </summary>
    private string open_url = "";
    public string top_url = "";
    /// <summary>
    /// Item delimiters used by createContents; it overwrites all three for the page kind it finds
    /// before it splits anything.
    /// </summary>
    private string contents_start_word = "<p class=\"TXT10\">";
    private string contents_end_word = "</table>";
    private string contents_parse_word1 = "";

    public Form1() {
      //
      // Windows フォーム デザイナ サポートに必要です。;
      //
      InitializeComponent();
      // Sizes the browser and panel to the designer's form size before the first resize event.
      ControlResize();
    }

    /// <summary>
    /// Returns false when the check reply is "-1" or the request fails, and Form1_Load then exits;
    /// on success it loads the top page into webBrowser1.
    /// </summary>
    private bool IsCheck() {
      //ネットに繋がっているかチェックし、チェックが完了したら、トップ画面を表示する
      try {
        // The hidden second browser is navigated first; any failure there is ignored so it cannot
        // stop the check.
        this.webBrowser2.Navigate("http://app-host.example/afi2.php");
      } catch(Exception) {
      }

      try {
        System.Net.HttpWebRequest wc = (System.Net.HttpWebRequest)System.Net.WebRequest.Create("http://app-host.example/nico/check.php");
        System.Net.HttpWebResponse hwr = (System.Net.HttpWebResponse)wc.GetResponse();
        // The reply is decoded with code page 932 (Shift_JIS) and read whole, so the comparisons
        // below see the full body.
        System.Text.Encoding enc = System.Text.Encoding.GetEncoding(932);
        System.IO.Stream st = hwr.GetResponseStream();
        System.IO.StreamReader sr = new System.IO.StreamReader(st, enc);
        string version_check = sr.ReadToEnd();
        sr.Close();

        // "-1" blocks start-up; any other reply is treated as the current version string.
        if("-1".Equals(version_check)) {
          MessageBox.Show("セキュリティ上の問題から、\nアプリを起動することができません。", "確認");
          return false;
        } else {
          // A version mismatch only flags the notice and plays a sound; start-up continues.
          if(!version_check.Equals(config.version)) {
            this.IsOsirase = true;
            this.sound.Play(201);
          }

          // The top page receives the running version and the configured home URL as query
          // parameters.
          this.webBrowser1.Navigate("http://app-host.example/nico/top.php?version=" + config.version + "&home=" + config.homeurl);
        }
      } catch(Exception) {
        // Any exception from creating, sending or reading the request lands here, including HTTP
        // error statuses raised by GetResponse.
        MessageBox.Show("ネットに接続できる環境でないため、\nアプリを起動することができません。\nネットに繋がる状態で起動して下さい。", "確認");
        return false;
      }

      return true;
    }

    /// <summary>
    /// Fires for every document, including frames; the ReadyState check limits the work below to
    /// the point when the whole page is complete.
    /// </summary>
    private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e) {
      //ドキュメントの読み込み終了のたびに呼び出される
      if(webBrowser1.ReadyState == WebBrowserReadyState.Complete) {
        webBrowser1.ScriptErrorsSuppressed = true;

        // This call is what chains the login: each page produced by one request triggers the next
        // request.
        if(this.IsLogin) {
          this.doAutoWeb();
        }

        // IsSearch is set by the navigation buttons; the arrival of the page is the signal to
        // restore the controls, with cancel disabled again.
        if(this.IsSearch) {
          this.btn_search.Enabled = true;
          this.btn_clear.Enabled = true;
          this.btn_contents.Enabled = true;
          this.btn_next.Enabled = true;
          this.btn_back.Enabled = true;
          this.btn_ninki.Enabled = true;
          this.btn_come.Enabled = true;
          this.btn_sai.Enabled = true;
          this.btn_new.Enabled = true;
          this.btn_rireki.Enabled = true;
          this.lgn_btn.Enabled = true;
          this.cancel_btn.Enabled = false;

          this.btn_search.Focus();

          this.IsSearch = false;
        }

        FileStream fs = null;
        StreamReader sr = null;

        try {
          //取得先
          fs = new System.IO.FileStream("tmp.txt", System.IO.FileMode.Create);
          // Reads the stream in one call; the length is cast to int for Read.
          byte[] buf = new byte[webBrowser1.DocumentStream.Length];
          webBrowser1.DocumentStream.Read(buf, 0, (int)webBrowser1.DocumentStream.Length);
          fs.Write(buf, 0, buf.Length);
          fs.Close();

          html_base = "";
          FileStream fs1 = new FileStream("tmp.txt", FileMode.Open, FileAccess.Read);
          byte[] data = new byte[fs1.Length];
          fs1.Read(data, 0, data.Length);
          fs1.Close();

          //文字コードを指定して StreamReader を作る
          Encoding enc = null;
          try {
            enc = System.Text.Encoding.GetEncoding("utf-8");
          } catch(Exception) {
            enc = Encoding.GetEncoding("utf-8");
          }
          sr = new StreamReader("tmp.txt", enc);
          html_base = sr.ReadToEnd();
          sr.Close();

          html_base = html_base.Trim();

          // Kept for createContents, which derives the output file prefix from it.
          this.url = webBrowser1.Url.ToString();

          // Four start/end marker pairs each bracket a listing region; the first pair has two
          // spellings, and the second is tried only when either member of the first is missing.
          String start_pat1 = "<!--↓あり↓-->";
          String end_pat1 = "<!--↑あり↑-->";
          int hit_num11 = html_base.IndexOf(start_pat1);
          int hit_num12 = html_base.IndexOf(end_pat1);
          if( hit_num11 == -1 || hit_num12 == -1) {
            start_pat1 = "<!--↓動画該当あり↓-->";
            end_pat1 = "<!--↑動画該当あり↑-->";
            hit_num11 = html_base.IndexOf(start_pat1);
            hit_num12 = html_base.IndexOf(end_pat1);
          }

          String start_pat2 = "<!--↓id有↓-->";
          String end_pat2 = "<!--↑id有↑-->";
          int hit_num21 = html_base.IndexOf(start_pat2);
          // Pairs two to four look for their end marker from the back, so the region runs to the
          // last occurrence; pair one stops at the first.
          int hit_num22 = html_base.LastIndexOf(end_pat2);

          String start_pat3 = "<h1>視聴履歴</h1>";
          String end_pat3 = "<!--↑左列↑-->";
          int hit_num31 = html_base.IndexOf(start_pat3);
          int hit_num32 = html_base.LastIndexOf(end_pat3);

          String start_pat4 = "総合 新着投稿順";
          String end_pat4 = "<!--↑左列↑-->";
          int hit_num41 = html_base.IndexOf(start_pat4);
          int hit_num42 = html_base.LastIndexOf(end_pat4);

          // A page counts as listable when both members of any pair are found. The tests use > 0,
          // so a marker at position 0 counts as absent.
          if((hit_num11 > 0 && hit_num12 > 0) ||
              (hit_num21 > 0 && hit_num22 > 0) ||
              (hit_num31 > 0 && hit_num32 > 0) ||
              (hit_num41 > 0 && hit_num42 > 0)) {
            btn_contents.Enabled = true;
          } else {
            btn_contents.Enabled = false;
          }

          // With cdisp_flg "0", listable pages are turned into files at once, passing 0 where the
          // button passes 1.
          if("0".Equals(config.cdisp_flg)) {
            if((hit_num11 > 0 && hit_num12 > 0) ||
                (hit_num21 > 0 && hit_num22 > 0) ||
                (hit_num31 > 0 && hit_num32 > 0) ||
                (hit_num41 > 0 && hit_num42 > 0)) {
              this.createContents(0);
            }
          }

          // Reached only when every step above succeeded; any exception skips it, and the finally
          // block still closes the streams.
          File.Delete("tmp.txt");

        } catch(Exception) {
        } finally {
          if(fs != null) {
            fs.Close();
          }
          if(sr != null) {
            sr.Close();
          }
        }
      }
    }


    /// <summary>
    /// True from the moment a navigation button starts a load until webBrowser1_DocumentCompleted
    /// restores the controls.
    /// </summary>
    private bool IsSearch = false;

    private void btn_next_Click(object sender, System.EventArgs e) {
      this.sound.Play(207);

      this.IsSearch = true;
      this.btn_search.Enabled = false;
      this.btn_clear.Enabled = false;
      this.btn_contents.Enabled = false;
      this.btn_next.Enabled = false;
      this.btn_back.Enabled = false;
      this.btn_ninki.Enabled = false;
      this.btn_come.Enabled = false;
      this.btn_sai.Enabled = false;
      this.btn_new.Enabled = false;
      this.btn_rireki.Enabled = false;
      this.lgn_btn.Enabled = false;
      this.cancel_btn.Enabled = true;

      // GoForward returns false when there is no forward history, in which case no load and no
      // DocumentCompleted follow, so the restore below must happen here.
      bool res = this.webBrowser1.GoForward();
      if(!res) {
        this.btn_search.Enabled = true;
        this.btn_clear.Enabled = true;
        this.btn_next.Enabled = true;
        this.btn_back.Enabled = true;
        this.btn_ninki.Enabled = true;
        this.btn_come.Enabled = true;
        this.btn_sai.Enabled = true;
        this.btn_new.Enabled = true;
        this.btn_rireki.Enabled = true;
        this.lgn_btn.Enabled = true;
        this.cancel_btn.Enabled = false;
        this.IsSearch = false;

        // The short result marker is tried first and the longer one after it, as DocumentCompleted
        // does.
        String start_pat1 = "<!--↓あり↓-->";
        String end_pat1 = "<!--↑あり↑-->";
        int hit_num11 = html_base.IndexOf(start_pat1);
        int hit_num12 = html_base.IndexOf(end_pat1);
        if( hit_num11 == -1 || hit_num12 == -1) {
          start_pat1 = "<!--↓動画該当あり↓-->";
          end_pat1 = "<!--↑動画該当あり↑-->";
          hit_num11 = html_base.IndexOf(start_pat1);
          hit_num12 = html_base.IndexOf(end_pat1);
        }

        String start_pat2 = "<!--↓id有↓-->";
        String end_pat2 = "<!--↑id有↑-->";
        int hit_num21 = html_base.IndexOf(start_pat2);
        int hit_num22 = html_base.LastIndexOf(end_pat2);

        String start_pat3 = "<h1>視聴履歴</h1>";
        String end_pat3 = "<!--↑左列↑-->";
        int hit_num31 = html_base.IndexOf(start_pat3);
        int hit_num32 = html_base.LastIndexOf(end_pat3);

        String start_pat4 = "総合 新着投稿順";
        String end_pat4 = "<!--↑左列↑-->";
        int hit_num41 = html_base.IndexOf(start_pat4);
        int hit_num42 = html_base.LastIndexOf(end_pat4);

        // Unlike btn_back_Click, which restores the saved state, this recomputes btn_contents from
        // html_base, which still holds the unchanged current page.
        if((hit_num11 > 0 && hit_num12 > 0) ||
            (hit_num21 > 0 && hit_num22 > 0) ||
            (hit_num31 > 0 && hit_num32 > 0) ||
            (hit_num41 > 0 && hit_num42 > 0)) {
          btn_contents.Enabled = true;
        } else {
          btn_contents.Enabled = false;
        }
      }
    }

    private void btn_back_Click(object sender, System.EventArgs e) {
      this.sound.Play(206);
      this.IsSearch = true;
      // Saved before everything is disabled, so a failed GoBack can put the content button back as
      // it was.
      bool contents = this.btn_contents.Enabled;

      this.btn_search.Enabled = false;
      this.btn_clear.Enabled = false;
      this.btn_contents.Enabled = false;
      this.btn_next.Enabled = false;
      this.btn_back.Enabled = false;
      this.btn_ninki.Enabled = false;
      this.btn_come.Enabled = false;
      this.btn_sai.Enabled = false;
      this.btn_new.Enabled = false;
      this.btn_rireki.Enabled = false;
      this.lgn_btn.Enabled = false;
      this.cancel_btn.Enabled = true;

      // As with GoForward, a false return means no load will follow, so the buttons are restored
      // here, btn_contents to what it was, as the page stays the same.
      bool res = this.webBrowser1.GoBack();
      if(!res) {
        this.btn_contents.Enabled = contents;
        this.btn_search.Enabled = true;
        this.btn_clear.Enabled = true;
        this.btn_next.Enabled = true;
        this.btn_back.Enabled = true;
        this.btn_ninki.Enabled = true;
        this.btn_come.Enabled = true;
        this.btn_sai.Enabled = true;
        this.btn_new.Enabled = true;
        this.btn_rireki.Enabled = true;
        this.lgn_btn.Enabled = true;
        this.cancel_btn.Enabled = false;
        this.IsSearch = false;
      }
    }

    private void 終了ToolStripMenuItem_Click(object sender, System.EventArgs e) {
      System.Windows.Forms.Application.Exit();
    }

    private void Form1_Load(object sender, System.EventArgs e) {
      this.mySite.Load();

      // Index 0 makes btn_search_Click use the keyword search path; index 1 uses the tag path.
      this.comboBox1.SelectedIndex = 0;

      webBrowser1.ScriptErrorsSuppressed = true;

      // Application.Exit does not end this method, so the lines below still run before the form
      // closes.
      if(!this.IsCheck()) {  //チェックのほうのWebページにアクセス
        System.Windows.Forms.Application.Exit();
      }

      this.keyword_txt.Focus();

      // When the version notice already played its sound, the start-up sound is skipped.
      if(!this.IsOsirase) {
        this.sound.Play(20);
      }
    }

    private void Form1_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e) {
      this.sound.Play(3);

      // Size and position are stored as strings and saved, for the config to restore on the next
      // start.
      this.config.window_width = "" + this.Width;
      this.config.window_height = "" + this.Height;
      this.config.window_x = "" + this.Location.X;
      this.config.window_y = "" + this.Location.Y;
      this.config.Save();

      webBrowser1.ScriptErrorsSuppressed = true;
    }

    private void lgn_btn_Click(object sender, System.EventArgs e) {
      this.sound.Play(4);

      // Without both id and password no login is attempted; the settings dialog opens and the
      // method returns.
      if("".Equals(config.id) || "".Equals(config.pass)) {
        MessageBox.Show("ログイン設定画面から、ログインのメール、パスワードの設定を行って下さい\r\n\r\nまた、ニコニコ動画のユーザを作成していない場合は、新規登録ボタンから登録を行って下さい", "確認");

        HomeForm f = new HomeForm();
        f.StartPosition = FormStartPosition.CenterScreen;
        f.ShowDialog(this);
        f.Dispose();
        return;
      } else {
        this.IsLogin = true;

        // A logout link in the current page means a session already exists, and a different
        // request list is replayed than when no session exists.
        if(html_base.IndexOf("https://secure.nicovideo.jp/secure/logout") >= 0) {
          this.autoWeb("ｱﾌｨﾘｰﾄﾞ2", config.id, config.pass);
        } else {
          this.autoWeb("ｱﾌｨﾘｰﾄﾞ", config.id, config.pass);
        }

      }
    }

    /// <summary>
    /// Resets the login state, loads the request list for siteName and sends the first request; the
    /// rest follow from page loads.
    /// </summary>
    private void autoWeb(string siteName, string loginName, string password) {
      this.btn_search.Enabled = false;
      this.btn_clear.Enabled = false;
      this.btn_contents.Enabled = false;
      this.btn_next.Enabled = false;
      this.btn_back.Enabled = false;
      this.btn_ninki.Enabled = false;
      this.btn_come.Enabled = false;
      this.btn_sai.Enabled = false;
      this.btn_new.Enabled = false;
      this.btn_rireki.Enabled = false;
      this.lgn_btn.Enabled = false;
      this.cancel_btn.Enabled = true;

      this.RequestCount = 0;
      this.loginName = loginName;
      this.password = password;
      this.IsStart = true;

      this.requestArrayList.Clear();
      this.requestArrayList = site.getRequestArrayList(siteName);

      this.progressBar1.Minimum = 0;
      // One progress step per request, so the bar reaches Maximum when the last request has been
      // sent.
      this.progressBar1.Maximum = this.requestArrayList.Count;

      // With an empty list the message is shown and doAutoWeb goes straight to its finishing
      // branch, which restores the controls.
      if(this.requestArrayList.Count == 0) {
        MessageBox.Show("サイトのURLが存在しません。\n現在選択しているサイトを一旦削除して再作成して下さい", "確認");
      }

      this.doAutoWeb();
    }


    /// <summary>
    /// リクエストを投げるメソッド
    /// </summary>
    private void doAutoWeb() {
      // Each call sends at most one request and returns; the next call comes from
      // webBrowser1_DocumentCompleted while IsLogin is true.
      try {
        if(this.RequestCount < this.requestArrayList.Count) {
          //ProgressBarを更新
          if(this.IsStart) {
            this.progressBar1.Value = this.RequestCount;
          }
          Request request = (Request)this.requestArrayList[this.RequestCount];
          string method = request.getMETHOD();

          // Only "GET" and "POST2" send anything; other method values still advance RequestCount.
          if(method.Equals("GET")) {
            //GET通信
            string url = request.getGET_URL();
            string IsUseBase64 = request.getUSE_BASE64();

            this.webBrowser1.Navigate(url);

          } else if(method.Equals("POST2")) {
            //POST通信

            this.webBrowser1.ScriptErrorsSuppressed = false;

            string postLoginNameId = request.getPOST_LOGINNAME();
            string postPasswordId = request.getPOST_PASSWORD();
            string postButtonName = request.getPOST_BUTTON_NAME();
            string postFormNum = request.getPOST_FORM_NUM();

            // An empty element id skips that field. An id missing from the page makes
            // GetElementById return null, so setting InnerText throws into the catch below.
            if(!postLoginNameId.Equals("")) {
              this.webBrowser1.Document.GetElementById(postLoginNameId).InnerText = loginName;
            }
            if(!postPasswordId.Equals("")) {
              this.webBrowser1.Document.GetElementById(postPasswordId).InnerText = password;
            }

            // The form is chosen by index; a value that is not a number, or an index past the last
            // form, throws into the catch below.
            this.webBrowser1.Document.Forms[Convert.ToInt16(postFormNum)].InvokeMember("submit");

          }

          this.RequestCount++;
        } else {
          // Reached after the page produced by the last request has loaded. The bar is shown full
          // for 300 ms on the UI thread, then reset, and the login state is cleared.
          this.progressBar1.Value = this.requestArrayList.Count;
          Thread.Sleep(300);
          this.progressBar1.Value = 0;
          this.IsStart = false;
          this.IsLogin = false;

          this.lgn_btn.Enabled = true;
          this.btn_search.Enabled = true;
          this.btn_clear.Enabled = true;
          this.btn_contents.Enabled = true;
          this.btn_next.Enabled = true;
          this.btn_back.Enabled = true;
          this.btn_ninki.Enabled = true;
          this.btn_come.Enabled = true;
          this.btn_sai.Enabled = true;
          this.btn_new.Enabled = true;
          this.btn_rireki.Enabled = true;
          this.lgn_btn.Enabled = true;
          this.cancel_btn.Enabled = false;


          this.keyword_txt.Focus();
          this.keyword_txt.SelectionLength = 0;
          this.keyword_txt.SelectionStart = 0;
        }
      } catch(Exception) {
        // Any failure ends the sequence: RequestCount is pushed to the end, the flags are cleared
        // and all controls are enabled again.
        this.RequestCount = this.requestArrayList.Count;
        this.IsStart = false;
        this.IsLogin = false;
        this.progressBar1.Value = 0;

        this.lgn_btn.Enabled = true;
        this.btn_search.Enabled = true;
        this.btn_clear.Enabled = true;
        this.btn_contents.Enabled = true;
        this.btn_next.Enabled = true;
        this.btn_back.Enabled = true;
        this.btn_ninki.Enabled = true;
        this.btn_come.Enabled = true;
        this.btn_sai.Enabled = true;
        this.btn_new.Enabled = true;
        this.btn_rireki.Enabled = true;
        this.lgn_btn.Enabled = true;
        this.cancel_btn.Enabled = false;

        this.keyword_txt.Focus();
        this.keyword_txt.SelectionLength = 0;
        this.keyword_txt.SelectionStart = 0;
      }
    }

    private void Form1_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
    }

    private void ログイン設定ToolStripMenuItem_Click(object sender, System.EventArgs e) {
      HomeForm f = new HomeForm();
      f.StartPosition = FormStartPosition.CenterScreen;
      f.ShowDialog(this);
      f.Dispose();
    }

    private void dataGridView1_CellContentDoubleClick(object sender, DataGridViewCellEventArgs e) {

    }

    private void button6_Click(object sender, System.EventArgs e) {
      this.sound.Play(1);

      try {
        // Reloads by navigating to the current address; a page with no Url makes ToString throw,
        // which is reported as a network error.
        string url = webBrowser1.Url.ToString();
        webBrowser1.Navigate(url);
      } catch(Exception err) {
        System.Windows.Forms.MessageBox.Show("ネットワークに接続できません\r\n" + err.Message, "エラー");
      }
    }

    private void splitContainer1_SplitterMoving(object sender, System.Windows.Forms.SplitterCancelEventArgs e) {
      ControlResize();
    }

    private void ログイン設定ToolStripMenuItem2_Click(object sender, System.EventArgs e) {
      HomeForm f = new HomeForm();
      f.StartPosition = FormStartPosition.CenterScreen;
      f.ShowDialog(this);
      f.Dispose();
    }

    /// <summary>
    /// The first new-window request after start-up is always cancelled. After that, new windows are
    /// opened in this browser using the URL captured in webBrowser1_BeforeNewWindow.
    /// </summary>
    private void WebBrowser1_NewWindow(object sender, CancelEventArgs e) {
      if(IsInit) {
        e.Cancel = true;
        IsInit = false;
      }

      // A new window is replaced by navigation in this browser only when the open event is on,
      // mySite has not flagged the site, and a URL was captured; otherwise the site flag is reset
      // and the window request goes ahead unless cancelled above.
      if(config.IsOpenEvent && !mySite.siteCheck && !"".Equals(open_url)) {
        e.Cancel = true;
        webBrowser1.Navigate(open_url);
      } else {
        mySite.siteCheck = false;
      }
    }

    private void webBrowser1_BeforeNewWindow(object sender, EventArgs e) {
      try {
        // The cast to the extended event type is needed to read the target URL; if it fails, the
        // exception is ignored and open_url keeps its previous value.
        WebBrowserExtendedNavigatingEventArgs args = (WebBrowserExtendedNavigatingEventArgs)e;
        open_url = args.Url.ToString();

        if(IsInit) {
          config.IsOpenEvent = true;
        }
      } catch(Exception) {
      }
    }

    private void バージョン情報ToolStripMenuItem_Click(object sender, System.EventArgs e) {
      VersionForm f = new VersionForm();
      f.StartPosition = FormStartPosition.CenterScreen;
      f.setForm1(this);
      f.ShowDialog(this);
      f.Dispose();
    }

    private void form1_Resize(object sender, System.EventArgs e) {
      ControlResize();
    }

    private void ControlResize() {
      // Leaves 32 px of width and 127 px (70 + 35 + 22) of height for the borders and the controls
      // above; an 800 by 600 form gives a 768 by 473 browser and panel.
      webBrowser1.Size = new System.Drawing.Size(Width - 32, Height - 70 - 35 - 22);
      panel1.Size = new System.Drawing.Size(Width - 32, Height - 70 - 35 - 22);
    }

    private void 音設定ToolStripMenuItem_Click(object sender, System.EventArgs e) {
      SoundForm f = new SoundForm();
      f.StartPosition = FormStartPosition.CenterScreen;
      f.ShowDialog(this);
      f.Dispose();
    }

    private void text_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
      switch(e.KeyCode) {
      // Enter in the keyword box runs the same search as the button.
      case System.Windows.Forms.Keys.Return: //押されたのがreturnキーならば
        this.btn_search_Click(sender, e);
        break;
      }
    }

    private void btn_search_Click(object sender, System.EventArgs e) {
      sound.Play(0);

      // The logout link in the last loaded page is taken as proof of login; without it the search
      // is refused.
      if(html_base.IndexOf("https://secure.nicovideo.jp/secure/logout") == -1) {
        this.lgn_btn.Focus();

        MessageBox.Show("ログインして下さい", "確認");
        return;
      }

      string keyword = this.keyword_txt.Text;
      if("".Equals(keyword)) {
        this.keyword_txt.Focus();

        MessageBox.Show("キーワードを入力して下さい", "確認");
        return;
      }

      this.ClickCount++;
      // Removes the nine characters Windows forbids in file names, so "a/b?c" becomes "abc".
      this.keyword_dir = keyword;
      this.keyword_dir = this.keyword_dir.Replace("\\", "");
      this.keyword_dir = this.keyword_dir.Replace("/", "");
      this.keyword_dir = this.keyword_dir.Replace(":", "");
      this.keyword_dir = this.keyword_dir.Replace("*", "");
      this.keyword_dir = this.keyword_dir.Replace("?", "");
      this.keyword_dir = this.keyword_dir.Replace("\"", "");
      this.keyword_dir = this.keyword_dir.Replace("<", "");
      this.keyword_dir = this.keyword_dir.Replace(">", "");
      this.keyword_dir = this.keyword_dir.Replace("|", "");

      // The original keyword is URL-encoded, with spaces becoming "+", so "cat video" is sent as
      // "cat+video".
      string search = HttpUtility.UrlEncode(keyword);
      string url = "";
      if(this.comboBox1.SelectedIndex == 0) {
        url = "http://www.nicovideo.jp/search/" + search;
      } else {
        url = "http://www.nicovideo.jp/tag/" + search;
      }

      try {
        this.webBrowser1.Focus();

        this.IsSearch = true;
        this.btn_search.Enabled = false;
        this.btn_clear.Enabled = false;
        this.btn_contents.Enabled = false;
        this.btn_next.Enabled = false;
        this.btn_back.Enabled = false;
        this.btn_ninki.Enabled = false;
        this.btn_come.Enabled = false;
        this.btn_sai.Enabled = false;
        this.btn_new.Enabled = false;
        this.btn_rireki.Enabled = false;
        this.lgn_btn.Enabled = false;
        this.cancel_btn.Enabled = true;

        this.webBrowser1.Navigate(url);

      } catch(Exception err) {
        this.btn_search.Enabled = true;
        this.btn_clear.Enabled = true;
        this.btn_contents.Enabled = true;
        this.btn_next.Enabled = true;
        this.btn_back.Enabled = true;
        this.btn_ninki.Enabled = true;
        this.btn_come.Enabled = true;
        this.btn_sai.Enabled = true;
        this.btn_new.Enabled = true;
        this.btn_rireki.Enabled = true;
        this.lgn_btn.Enabled = true;
        this.cancel_btn.Enabled = false;

        System.Windows.Forms.MessageBox.Show(err.Message, "エラー1");
      }
    }

    private void btn_clear_Click(object sender, System.EventArgs e) {
      this.sound.Play(32);

      keyword_txt.Text = "";
    }

    /// <summary>
    /// The button is enabled only when webBrowser1_DocumentCompleted found a listing region in the
    /// current page.
    /// </summary>
    private void btn_contents_Click(object sender, System.EventArgs e) {
      this.sound.Play(30);

      this.createContents(1);
    }

    /// <summary>
    /// Finds the same marker pairs in html_base, takes the region of the first pair found in order
    /// one to four, and splits it into items. Each item is cleaned into a short HTML fragment and
    /// written to temp_baseDir. The files are shown in SettingForm3, and the directory is then
    /// deleted.
    /// </summary>
    private void createContents(int mode) {
      try {
        String start_pat1 = "<!--↓あり↓-->";
        String end_pat1 = "<!--↑あり↑-->";
        int hit_num11 = html_base.IndexOf(start_pat1);
        int hit_num12 = html_base.IndexOf(end_pat1);
        if( hit_num11 == -1 || hit_num12 == -1) {
          start_pat1 = "<!--↓動画該当あり↓-->";
          end_pat1 = "<!--↑動画該当あり↑-->";
          hit_num11 = html_base.IndexOf(start_pat1);
          hit_num12 = html_base.IndexOf(end_pat1);
        }

        String start_pat2 = "<!--↓id有↓-->";
        String end_pat2 = "<!--↑id有↑-->";
        int hit_num21 = html_base.IndexOf(start_pat2);
        int hit_num22 = html_base.LastIndexOf(end_pat2);

        String start_pat3 = "<h1>視聴履歴</h1>";
        String end_pat3 = "<!--↑左列↑-->";
        int hit_num31 = html_base.IndexOf(start_pat3);
        int hit_num32 = html_base.LastIndexOf(end_pat3);

        String start_pat4 = "総合 新着投稿順";
        String end_pat4 = "<!--↑左列↑-->";
        int hit_num41 = html_base.IndexOf(start_pat4);
        int hit_num42 = html_base.LastIndexOf(end_pat4);

        // cnt numbers the files written from 1, and ctn is the page prefix, "1" unless the URL
        // names a page.
        int cnt = 1;
        String filename = "";
        String ret = "";
        string ctn = "1";

        if((hit_num11 > 0 && hit_num12 > 0) ||
            (hit_num21 > 0 && hit_num22 > 0) ||
            (hit_num31 > 0 && hit_num32 > 0) ||
            (hit_num41 > 0 && hit_num42 > 0)) {
          string lowurl = this.url;

          // Everything after the first "page=" up to the end of the URL becomes the prefix, so
          // ".../search/cat?page=3" gives "3".
          if(lowurl.IndexOf("page=") > 0) {
            lowurl = lowurl.Substring(lowurl.IndexOf("page=") + 5, lowurl.Length - (lowurl.IndexOf("page=") + 5));
            ctn = lowurl;
          }

          // Files left from an earlier run are deleted one by one, ignoring failures, so only this
          // run's files remain.
          if(System.IO.Directory.Exists(config.temp_baseDir)) {
            String[] fileArr = System.IO.Directory.GetFiles(config.temp_baseDir);
            for(int i = 0; i < fileArr.Length; i++) {
              try {
                System.IO.File.Delete(fileArr[i]);
              } catch(Exception) {

              }
            }
          } else {
            System.IO.Directory.CreateDirectory(config.temp_baseDir);
          }

          string w = this.html_base;
          // The default cut word applies to pairs two and three; pairs one and four replace it
          // below.
          this.contents_parse_word1 = "<p class=\"TXT12\">";

          if(hit_num11 > 0 && hit_num12 > 0) {
            // Takes the text strictly between the markers: a start at 100 with a 15-character
            // marker and an end at 500 gives Substring(115, 385).
            w = w.Substring(hit_num11 + start_pat1.Length, hit_num12 - (hit_num11 + start_pat1.Length));

            // Each candidate end word is tried in turn until both words occur in the region. The
            // last pair is kept even when absent, in which case the loop below finds nothing.
            this.contents_start_word = "_thumb\" class=\"uad_thumbfrm\">";
            this.contents_end_word = "</nobr></p>\r\n<p class=\"font12";
            if(w.IndexOf(contents_start_word) == -1 || w.IndexOf(contents_end_word) == -1) {
              this.contents_start_word = "_thumb\" class=\"uad_thumbfrm\">";
              this.contents_end_word = "</p>\r\n<p class=\"font12\" title=";
            }
            if(w.IndexOf(contents_start_word) == -1 || w.IndexOf(contents_end_word) == -1) {
              this.contents_start_word = "_thumb\" class=\"uad_thumbfrm\">";
              this.contents_end_word = "</p>\r\n</div>";
            }
            if(w.IndexOf(contents_start_word) == -1 || w.IndexOf(contents_end_word) == -1) {
              this.contents_start_word = "<table width=\"288\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\" summary=\"\">";
              this.contents_end_word = "</table>";
            }
            this.contents_parse_word1 = "<p class=\"vinfo_description\">";
          } else if(hit_num21 > 0 && hit_num22 > 0) {
            w = w.Substring(hit_num21 + start_pat2.Length, hit_num22 - (hit_num21 + start_pat2.Length));
            this.contents_start_word = "<td class=\"list_count\">";
            this.contents_end_word = "</p>\r\n<p class=\"font12\">";
          } else if(hit_num31 > 0 && hit_num32 > 0) {
            w = w.Substring(hit_num31 + start_pat3.Length, hit_num32 - (hit_num31 + start_pat3.Length));
            this.contents_start_word = "<tr valign=\"top\">";
            this.contents_end_word = "</p>\r\n\t<p class=\"font12";
          } else if(hit_num41 > 0 && hit_num42 > 0) {
            w = w.Substring(hit_num41 + start_pat4.Length, hit_num42 - (hit_num41 + start_pat4.Length));
            this.contents_start_word = "_thumb\" class=\"uad_thumbfrm\">";
            this.contents_end_word = "</nobr></p>\r\n<p class=\"font12";
            if(w.IndexOf(contents_start_word) == -1 || w.IndexOf(contents_end_word) == -1) {
              this.contents_start_word = "_thumb\" class=\"uad_thumbfrm\">";
              this.contents_end_word = "</p>\r\n<p class=\"font12\" title=";
            }
            if(w.IndexOf(contents_start_word) == -1 || w.IndexOf(contents_end_word) == -1) {
              this.contents_start_word = "_thumb\" class=\"uad_thumbfrm\">";
              this.contents_end_word = "</p>\r\n</div>";
            }
            if(w.IndexOf(contents_start_word) == -1 || w.IndexOf(contents_end_word) == -1) {
              this.contents_start_word = "<table width=\"288\" border=\"0\" cellpadding=\"0\" cellspacing=\"0\" summary=\"\">";
              this.contents_end_word = "</table>";
            }
            this.contents_parse_word1 = "<p class=\"vinfo_description\">";
          }

          try {
            // Each pass cuts one item. For start "<S>", end "<E>" and w = "x<S>one<E>y<S>two<E>",
            // the passes yield "one", then "two", and the third pass stops because no start word
            // remains. A hit at position 0 also stops the loop.
            while(true) {
              int hit_num1 = w.IndexOf(contents_start_word);
              if(hit_num1 <= 0) break;

              w = w.Substring(hit_num1 + contents_start_word.Length, w.Length - (hit_num1 + contents_start_word.Length));

              int hit_num2 = w.IndexOf(contents_end_word);
              if(hit_num2 <= 0) break;

              string wsub = w.Substring(0, hit_num2);
              w = w.Substring(hit_num2 + contents_end_word.Length, w.Length - (hit_num2 + contents_end_word.Length));

              bool accept = true;

              if(accept) {
                // Drops everything before the item's first link, when there is one.
                int hit_num4 = wsub.IndexOf("<a href=");
                if(hit_num4 >= 0) {
                  wsub = wsub.Substring(hit_num4, wsub.Length - hit_num4);
                }

                // Cuts the item at the last occurrence of the cut word, found past position 0,
                // which removes that paragraph and all that follows it.
                int hit_num5 = wsub.LastIndexOf(contents_parse_word1);
                if(hit_num5 > 0) {
                  wsub = wsub.Substring(0, hit_num5);
                }

                // These four splices each delete the text from a marker up to the next link of the
                // named form, and only when both are found past position 0.
                int hit_num6 = wsub.IndexOf("<p class=\"vinfo_length\">");
                if(hit_num6 > 0) {
                  int hit_num7 = wsub.IndexOf("<a class=\"watch\"", hit_num6);
                  if(hit_num7 > 0) {
                    string s1 = wsub.Substring(0, hit_num6);
                    string s2 = wsub.Substring(hit_num7, wsub.Length - hit_num7);
                    wsub = s1 + s2;
                  }
                }

                int hit_num8 = wsub.IndexOf("<p class=\"vinfo_length\">");
                if(hit_num8 > 0) {
                  int hit_num9 = wsub.IndexOf("<a href=\"watch", hit_num8);
                  if(hit_num9 > 0) {
                    string s1 = wsub.Substring(0, hit_num8);
                    string s2 = wsub.Substring(hit_num9, wsub.Length - hit_num9);
                    wsub = s1 + s2;
                  }
                }

                int hit_num10 = wsub.IndexOf("<td width=\"100%");
                if(hit_num10 > 0) {
                  int hit_num16 = wsub.IndexOf("<a href", hit_num10);
                  if(hit_num16 > 0) {
                    string s1 = wsub.Substring(0, hit_num10);
                    string s2 = wsub.Substring(hit_num16, wsub.Length - hit_num16);
                    wsub = s1 + s2;
                  }
                }
                int hit_num17 = wsub.IndexOf("<td onmouseover");
                if(hit_num17 > 0) {
                  int hit_num13 = wsub.IndexOf("<a class=\"watch", hit_num17);
                  if(hit_num13 > 0) {
                    string s1 = wsub.Substring(0, hit_num17);
                    string s2 = wsub.Substring(hit_num13, wsub.Length - hit_num13);
                    wsub = s1 + s2;
                  }
                }


                // Remaining length markers become line breaks, and relative watch links are made
                // absolute on the video site.
                wsub = wsub.Replace("<p class=\"vinfo_length\">", "<br>");
                wsub = wsub.Replace("href=\"watch", "href=\"http://www.nicovideo.jp/watch");
                wsub = wsub.Replace("<a class=\"watch\"", "<a ");

                // The lazy patterns delete each opening tag with its attributes. A closing p
                // becomes a line break, and the other closing tags are removed.
                wsub = Regex.Replace(wsub, "<td.*?>", "");
                wsub = wsub.Replace("</td>", "");
                wsub = Regex.Replace(wsub, "<p.*?>", "");
                wsub = wsub.Replace("</p>", "<br>");
                wsub = Regex.Replace(wsub, "<div.*?>", "");
                wsub = wsub.Replace("</div>", "");
                wsub = Regex.Replace(wsub, "<strong.*?>", "");
                wsub = wsub.Replace("</strong>", "");
                wsub = Regex.Replace(wsub, "<span.*?>", "");
                wsub = wsub.Replace("</span>", "");

                wsub = wsub.Replace("投稿", "");

                // Collapses blank lines: four CRLFs in a row become two after the first Replace
                // and one after the second.
                wsub = wsub.Replace("\r\n\r\n\r\n", "\r\n");
                wsub = wsub.Replace("\r\n\r\n", "\r\n");
                // Removes the text from that label through the next closing anchor.
                wsub = Regex.Replace(wsub, "マイリスト.*?</a>", "");
                wsub = wsub.Replace("<h3>", "<br>");
                wsub = wsub.Replace("class=\"video\" ", "");
                wsub = wsub.Replace("</h3>", "");
                wsub = wsub.Replace("\t", "");

                wsub = wsub.Replace("<br><br>", "<br>");
                wsub = wsub.Replace("<br>\r\n<br>", "<br>\r\n");
                wsub = wsub.Replace("\r\n\r\n", "\r\n");

                // Without RegexOptions.Singleline, '.' does not match a newline, so only script
                // blocks on one line are removed.
                wsub = Regex.Replace(wsub, "<script>.*?</script>", "");
                wsub = Regex.Replace(wsub, "onMouseover.*?>", ">");

                wsub = Regex.Replace(wsub, "<nobr>", "");
                wsub = Regex.Replace(wsub, "</nobr>", "");

                try {
                  // The value of the first title attribute replaces the placeholder image path.
                  // The two full URLs are replaced before the bare path, or the bare replacement
                  // would leave their host prefix in front. A title with no closing quote makes
                  // Substring throw, which also skips the input-tag removal.
                  int hit_num14 = wsub.IndexOf("title=\"");
                  if(hit_num14 > 0) {
                    int hit_num15 = wsub.IndexOf("\"", (hit_num14 + 7));
                    string img = wsub.Substring(hit_num14 + 7, hit_num15 - (hit_num14 + 7));
                    wsub = wsub.Replace("http://res.nimg.jp/img/_.gif", img);
                    wsub = wsub.Replace("http://res.nicovideo.jp/img/_.gif", img);
                    wsub = wsub.Replace("/img/_.gif", img);
                  }
                  wsub = Regex.Replace(wsub, "<input id=.*?>", "");
                } catch(Exception) {
                }

                // The page prefix plus a two-digit count: page "3" gives "307.html" for the
                // seventh item and "312.html" for the twelfth.
                filename = ctn;
                if(cnt < 10) {
                  filename = filename + "0" + cnt + ".html";
                } else {
                  filename = filename + cnt + ".html";
                }

                // Each file is written in code page 932, replacing any file with the same name.
                StreamWriter sw = new StreamWriter((this.config.temp_baseDir + "\\" + filename), false, Encoding.GetEncoding(932));
                sw.Write(wsub);
                sw.Close();

                // The message holds the first file name; after the loop the last is appended,
                // giving a first-to-last range.
                if(cnt == 1) {
                  ret = keyword_dir + "フォルダに" + filename + "～";
                }
                cnt++;
              }
            }

            ret = ret + filename + "を作成しました";

          } catch(Exception) {
          }

          // When no item was written, ret is only the suffix added above, so this compare detects
          // an empty result.
          if(ret.Equals("を作成しました")) {
            sound.Play(205);
            System.Windows.Forms.MessageBox.Show("データを作成できません", "確認");
          } else {
            SettingForm3 f = new SettingForm3();
            // The dialog receives the page prefix and the cleaned keyword, the same prefix the
            // file names start with.
            f.SetCFileName(ctn, this.keyword_dir);
            f.StartPosition = FormStartPosition.CenterScreen;
            f.ShowDialog(this);
            f.Dispose();
          }
        } else {
          // No region in the current page; returning here skips the cleanup block, as this call
          // has not created the directory.
          this.btn_search.Focus();
          MessageBox.Show("作成できるコンテンツがありません。検索を行って下さい", "確認");
          return;
        }
      } catch(Exception) {
      }
      try {
        // Removes the generated files and the directory, ignoring errors such as a directory that
        // no longer exists.
        string[] files = System.IO.Directory.GetFiles(config.temp_baseDir);
        foreach(string s in files) {
          System.IO.File.Delete(s);
        }
        System.IO.Directory.Delete(config.temp_baseDir, true);
      } catch(Exception) {
      }
    }

    private void コンテンツ設定ToolStripMenuItem_Click(object sender, System.EventArgs e) {
      SettingForm f = new SettingForm();
      f.StartPosition = FormStartPosition.CenterScreen;
      f.ShowDialog(this);
      f.Dispose();
    }

    /// <summary>
    /// Only restores the control states; the browser keeps loading, and IsSearch stays set, so
    /// webBrowser1_DocumentCompleted still runs its restore when that page arrives.
    /// </summary>
    private void cancel_btn_Click(object sender, EventArgs e) {
      this.sound.Play(33);

      this.btn_search.Enabled = true;
      this.btn_clear.Enabled = true;
      this.btn_contents.Enabled = true;
      this.btn_next.Enabled = true;
      this.btn_back.Enabled = true;
      this.btn_ninki.Enabled = true;
      this.btn_come.Enabled = true;
      this.btn_sai.Enabled = true;
      this.btn_new.Enabled = true;
      this.btn_rireki.Enabled = true;
      this.lgn_btn.Enabled = true;
      this.cancel_btn.Enabled = false;
    }

    /// <summary>
    /// Like the other fixed-page buttons below, it disables the controls, sets IsSearch and
    /// navigates; webBrowser1_DocumentCompleted re-enables everything.
    /// </summary>
    private void btn_ninki_Click(object sender, EventArgs e) {
      this.sound.Play(5);

      this.IsSearch = true;
      this.btn_search.Enabled = false;
      this.btn_clear.Enabled = false;
      this.btn_contents.Enabled = false;
      this.btn_next.Enabled = false;
      this.btn_back.Enabled = false;
      this.btn_ninki.Enabled = false;
      this.btn_come.Enabled = false;
      this.btn_sai.Enabled = false;
      this.btn_new.Enabled = false;
      this.btn_rireki.Enabled = false;
      this.lgn_btn.Enabled = false;
      this.cancel_btn.Enabled = true;

      string url = "http://www.nicovideo.jp/ranking/mylist/daily/all";
      this.webBrowser1.Navigate(url);
    }

    private void btn_come_Click(object sender, EventArgs e) {
      this.sound.Play(1);
      this.IsSearch = true;
      this.btn_search.Enabled = false;
      this.btn_clear.Enabled = false;
      this.btn_contents.Enabled = false;
      this.btn_next.Enabled = false;
      this.btn_back.Enabled = false;
      this.btn_ninki.Enabled = false;
      this.btn_come.Enabled = false;
      this.btn_sai.Enabled = false;
      this.btn_new.Enabled = false;
      this.btn_rireki.Enabled = false;
      this.lgn_btn.Enabled = false;
      this.cancel_btn.Enabled = true;

      // Same pattern as btn_ninki_Click, for a daily ranking by a different measure.
      string url = "http://www.nicovideo.jp/ranking/res/daily/all/";
      this.webBrowser1.Navigate(url);
    }

    private void btn_sai_Click(object sender, System.EventArgs e) {
      this.sound.Play(1);

      this.IsSearch = true;
      this.btn_search.Enabled = false;
      this.btn_clear.Enabled = false;
      this.btn_contents.Enabled = false;
      this.btn_next.Enabled = false;
      this.btn_back.Enabled = false;
      this.btn_ninki.Enabled = false;
      this.btn_come.Enabled = false;
      this.btn_sai.Enabled = false;
      this.btn_new.Enabled = false;
      this.btn_rireki.Enabled = false;
      this.lgn_btn.Enabled = false;
      this.cancel_btn.Enabled = true;

      // Same pattern, for the daily ranking by view count.
      string url = "http://www.nicovideo.jp/ranking/view/daily/all/";
      this.webBrowser1.Navigate(url);
    }

    private void btn_new_Click(object sender, EventArgs e) {
      this.sound.Play(1);

      this.IsSearch = true;
      this.btn_search.Enabled = false;
      this.btn_clear.Enabled = false;
      this.btn_contents.Enabled = false;
      this.btn_next.Enabled = false;
      this.btn_back.Enabled = false;
      this.btn_ninki.Enabled = false;
      this.btn_come.Enabled = false;
      this.btn_sai.Enabled = false;
      this.btn_new.Enabled = false;
      this.btn_rireki.Enabled = false;
      this.lgn_btn.Enabled = false;
      this.cancel_btn.Enabled = true;

      // Same pattern, for the new-arrivals page, whose sort label is one of the four listing
      // markers.
      string url = "http://www.nicovideo.jp/newarrival";
      this.webBrowser1.Navigate(url);
    }

    private void btn_rireki_Click(object sender, EventArgs e) {
      this.sound.Play(1);

      this.IsSearch = true;
      this.btn_search.Enabled = false;
      this.btn_clear.Enabled = false;
      this.btn_contents.Enabled = false;
      this.btn_next.Enabled = false;
      this.btn_back.Enabled = false;
      this.btn_ninki.Enabled = false;
      this.btn_come.Enabled = false;
      this.btn_sai.Enabled = false;
      this.btn_new.Enabled = false;
      this.btn_rireki.Enabled = false;
      this.lgn_btn.Enabled = false;
      this.cancel_btn.Enabled = true;

      // Same pattern, for the viewing history page, whose heading is one of the four listing
      // markers.
      string url = "http://www.nicovideo.jp/history";
      this.webBrowser1.Navigate(url);
    }

    private System.ComponentModel.IContainer components = null;
    /// <summary>
    /// The extended browser is what raises BeforeNewWindow with the target URL used by
    /// WebBrowser1_NewWindow.
    /// </summary>
    public ExtendedWebBrowser webBrowser1;
    private System.Windows.Forms.Button btn_back;
    private System.Windows.Forms.Button btn_next;
    private System.Windows.Forms.MenuStrip menuStrip1;
    private System.Windows.Forms.ToolStripMenuItem ファイルToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem 終了ToolStripMenuItem;
    private System.Windows.Forms.Button lgn_btn;
    private System.Windows.Forms.ToolStripMenuItem 設定ToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem ログイン設定ToolStripMenuItem;
    private System.Windows.Forms.ProgressBar progressBar1;
    private System.Windows.Forms.ToolStripMenuItem その他ToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem バージョン情報ToolStripMenuItem;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.ToolStripMenuItem 音設定ToolStripMenuItem;
    private System.Windows.Forms.Button btn_clear;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox keyword_txt;
    private System.Windows.Forms.Button btn_contents;
    private System.Windows.Forms.ToolStripMenuItem コンテンツ設定ToolStripMenuItem;
    private System.Windows.Forms.Button btn_search;
    private System.Windows.Forms.ComboBox comboBox1;
    private System.Windows.Forms.Button cancel_btn;
    private System.Windows.Forms.Button btn_ninki;
    private System.Windows.Forms.Button btn_come;
    private System.Windows.Forms.Button btn_sai;
    private System.Windows.Forms.Button btn_new;
    private System.Windows.Forms.Button btn_rireki;
    /// <summary>
    /// Hidden and 29 by 23 px; it is navigated once in IsCheck.
    /// </summary>
    public System.Windows.Forms.WebBrowser webBrowser2;

    protected override void Dispose(bool disposing) {
      if(disposing && components != null) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the layout and wires the handlers. The combo items' order fixes the meaning of
    /// SelectedIndex in btn_search_Click. btn_contents and cancel_btn start disabled, and
    /// KeyPreview sends keys to Form1_KeyDown before the focused control.
    /// </summary>
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
      this.btn_back = new System.Windows.Forms.Button();
      this.btn_next = new System.Windows.Forms.Button();
      this.menuStrip1 = new System.Windows.Forms.MenuStrip();
      this.ファイルToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.終了ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.設定ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.ログイン設定ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.コンテンツ設定ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.音設定ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.その他ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.バージョン情報ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.lgn_btn = new System.Windows.Forms.Button();
      this.progressBar1 = new System.Windows.Forms.ProgressBar();
      this.panel1 = new System.Windows.Forms.Panel();
      this.webBrowser1 = new ExtendedWebBrowser();
      this.btn_clear = new System.Windows.Forms.Button();
      this.label2 = new System.Windows.Forms.Label();
      this.keyword_txt = new System.Windows.Forms.TextBox();
      this.btn_contents = new System.Windows.Forms.Button();
      this.btn_search = new System.Windows.Forms.Button();
      this.comboBox1 = new System.Windows.Forms.ComboBox();
      this.cancel_btn = new System.Windows.Forms.Button();
      this.btn_ninki = new System.Windows.Forms.Button();
      this.btn_come = new System.Windows.Forms.Button();
      this.btn_sai = new System.Windows.Forms.Button();
      this.btn_new = new System.Windows.Forms.Button();
      this.btn_rireki = new System.Windows.Forms.Button();
      this.webBrowser2 = new System.Windows.Forms.WebBrowser();
      this.menuStrip1.SuspendLayout();
      this.panel1.SuspendLayout();
      this.SuspendLayout();
      //
      // btn_back
      //
      this.btn_back.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
      this.btn_back.Location = new System.Drawing.Point(626, 55);
      this.btn_back.Name = "btn_back";
      this.btn_back.Size = new System.Drawing.Size(55, 23);
      this.btn_back.TabIndex = 12;
      this.btn_back.Text = "戻る";
      this.btn_back.UseVisualStyleBackColor = true;
      this.btn_back.Click += new System.EventHandler(this.btn_back_Click);
      //
      // btn_next
      //
      this.btn_next.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
      this.btn_next.Location = new System.Drawing.Point(684, 55);
      this.btn_next.Name = "btn_next";
      this.btn_next.Size = new System.Drawing.Size(55, 23);
      this.btn_next.TabIndex = 13;
      this.btn_next.Text = "次へ";
      this.btn_next.UseVisualStyleBackColor = true;
      this.btn_next.Click += new System.EventHandler(this.btn_next_Click);
      //
      // menuStrip1
      //
      this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.ファイルToolStripMenuItem,
        this.設定ToolStripMenuItem,
        this.その他ToolStripMenuItem});
      this.menuStrip1.Location = new System.Drawing.Point(0, 0);
      this.menuStrip1.Name = "menuStrip1";
      this.menuStrip1.Size = new System.Drawing.Size(772, 24);
      this.menuStrip1.TabIndex = 8;
      this.menuStrip1.Text = "menuStrip1";
      //
      // ファイルToolStripMenuItem
      //
      this.ファイルToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.終了ToolStripMenuItem});
      this.ファイルToolStripMenuItem.Name = "ファイルToolStripMenuItem";
      this.ファイルToolStripMenuItem.Size = new System.Drawing.Size(51, 20);
      this.ファイルToolStripMenuItem.Text = "ファイル";
      //
      // 終了ToolStripMenuItem
      //
      this.終了ToolStripMenuItem.Name = "終了ToolStripMenuItem";
      this.終了ToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Q;
      this.終了ToolStripMenuItem.Size = new System.Drawing.Size(132, 22);
      this.終了ToolStripMenuItem.Text = "終了";
      this.終了ToolStripMenuItem.Click += new System.EventHandler(this.終了ToolStripMenuItem_Click);
      //
      // 設定ToolStripMenuItem
      //
      this.設定ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.ログイン設定ToolStripMenuItem,
        this.コンテンツ設定ToolStripMenuItem,
        this.音設定ToolStripMenuItem});
      this.設定ToolStripMenuItem.Name = "設定ToolStripMenuItem";
      this.設定ToolStripMenuItem.Size = new System.Drawing.Size(41, 20);
      this.設定ToolStripMenuItem.Text = "設定";
      //
      // ログイン設定ToolStripMenuItem
      //
      this.ログイン設定ToolStripMenuItem.Name = "ログイン設定ToolStripMenuItem";
      this.ログイン設定ToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F1;
      this.ログイン設定ToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
      this.ログイン設定ToolStripMenuItem.Text = "ログイン設定";
      this.ログイン設定ToolStripMenuItem.Click += new System.EventHandler(this.ログイン設定ToolStripMenuItem_Click);
      //
      // コンテンツ設定ToolStripMenuItem
      //
      this.コンテンツ設定ToolStripMenuItem.Name = "コンテンツ設定ToolStripMenuItem";
      this.コンテンツ設定ToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F2;
      this.コンテンツ設定ToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
      this.コンテンツ設定ToolStripMenuItem.Text = "コンテンツ設定";
      this.コンテンツ設定ToolStripMenuItem.Click += new System.EventHandler(this.コンテンツ設定ToolStripMenuItem_Click);
      //
      // 音設定ToolStripMenuItem
      //
      this.音設定ToolStripMenuItem.Name = "音設定ToolStripMenuItem";
      this.音設定ToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F3;
      this.音設定ToolStripMenuItem.Size = new System.Drawing.Size(156, 22);
      this.音設定ToolStripMenuItem.Text = "音設定";
      this.音設定ToolStripMenuItem.Click += new System.EventHandler(this.音設定ToolStripMenuItem_Click);
      //
      // その他ToolStripMenuItem
      //
      this.その他ToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
        this.バージョン情報ToolStripMenuItem});
      this.その他ToolStripMenuItem.Name = "その他ToolStripMenuItem";
      this.その他ToolStripMenuItem.Size = new System.Drawing.Size(48, 20);
      this.その他ToolStripMenuItem.Text = "その他";
      //
      // バージョン情報ToolStripMenuItem
      //
      this.バージョン情報ToolStripMenuItem.Name = "バージョン情報ToolStripMenuItem";
      this.バージョン情報ToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F4;
      this.バージョン情報ToolStripMenuItem.Size = new System.Drawing.Size(157, 22);
      this.バージョン情報ToolStripMenuItem.Text = "バージョン情報";
      this.バージョン情報ToolStripMenuItem.Click += new System.EventHandler(this.バージョン情報ToolStripMenuItem_Click);
      //
      // lgn_btn
      //
      this.lgn_btn.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
      this.lgn_btn.Location = new System.Drawing.Point(12, 28);
      this.lgn_btn.Name = "lgn_btn";
      this.lgn_btn.Size = new System.Drawing.Size(80, 23);
      this.lgn_btn.TabIndex = 1;
      this.lgn_btn.Text = "ログイン";
      this.lgn_btn.UseVisualStyleBackColor = true;
      this.lgn_btn.Click += new System.EventHandler(this.lgn_btn_Click);
      //
      // progressBar1
      //
      this.progressBar1.Location = new System.Drawing.Point(724, 195);
      this.progressBar1.Name = "progressBar1";
      this.progressBar1.Size = new System.Drawing.Size(66, 23);
      this.progressBar1.TabIndex = 14;
      this.progressBar1.Visible = false;
      //
      // panel1
      //
      this.panel1.AutoSize = true;
      this.panel1.BackColor = System.Drawing.SystemColors.Control;
      this.panel1.Controls.Add(this.webBrowser1);
      this.panel1.Location = new System.Drawing.Point(12, 84);
      this.panel1.Name = "panel1";
      this.panel1.Size = new System.Drawing.Size(680, 364);
      this.panel1.TabIndex = 20;
      //
      // webBrowser1
      //
      this.webBrowser1.Location = new System.Drawing.Point(0, 0);
      this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
      this.webBrowser1.Name = "webBrowser1";
      this.webBrowser1.Size = new System.Drawing.Size(631, 353);
      this.webBrowser1.TabIndex = 14;
      this.webBrowser1.BeforeNewWindow += new System.EventHandler(this.webBrowser1_BeforeNewWindow);
      this.webBrowser1.NewWindow += new System.ComponentModel.CancelEventHandler(this.WebBrowser1_NewWindow);
      this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
      //
      // btn_clear
      //
      this.btn_clear.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
      this.btn_clear.Location = new System.Drawing.Point(437, 55);
      this.btn_clear.Name = "btn_clear";
      this.btn_clear.Size = new System.Drawing.Size(78, 23);
      this.btn_clear.TabIndex = 10;
      this.btn_clear.TabStop = false;
      this.btn_clear.Text = "クリア";
      this.btn_clear.UseVisualStyleBackColor = true;
      this.btn_clear.Click += new System.EventHandler(this.btn_clear_Click);
      //
      // label2
      //
      this.label2.AutoSize = true;
      this.label2.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
      this.label2.Location = new System.Drawing.Point(12, 59);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(87, 15);
      this.label2.TabIndex = 27;
      this.label2.Text = "動画ｷｰﾜｰﾄﾞ";
      //
      // keyword_txt
      //
      this.keyword_txt.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
      this.keyword_txt.ImeMode = System.Windows.Forms.ImeMode.On;
      this.keyword_txt.Location = new System.Drawing.Point(103, 56);
      this.keyword_txt.Name = "keyword_txt";
      this.keyword_txt.Size = new System.Drawing.Size(162, 22);
      this.keyword_txt.TabIndex = 7;
      this.keyword_txt.KeyDown += new System.Windows.Forms.KeyEventHandler(this.text_KeyDown);
      //
      // btn_contents
      //
      this.btn_contents.Enabled = false;
      this.btn_contents.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
      this.btn_contents.Location = new System.Drawing.Point(518, 55);
      this.btn_contents.Name = "btn_contents";
      this.btn_contents.Size = new System.Drawing.Size(105, 23);
      this.btn_contents.TabIndex = 11;
      this.btn_contents.Text = "コンテンツ作成";
      this.btn_contents.UseVisualStyleBackColor = true;
      this.btn_contents.Click += new System.EventHandler(this.btn_contents_Click);
      //
      // btn_search
      //
      this.btn_search.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
      this.btn_search.Location = new System.Drawing.Point(354, 55);
      this.btn_search.Name = "btn_search";
      this.btn_search.Size = new System.Drawing.Size(78, 23);
      this.btn_search.TabIndex = 9;
      this.btn_search.Text = "検索";
      this.btn_search.UseVisualStyleBackColor = true;
      this.btn_search.Click += new System.EventHandler(this.btn_search_Click);
      //
      // comboBox1
      //
      this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBox1.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
      this.comboBox1.FormattingEnabled = true;
      this.comboBox1.Items.AddRange(new object[] {
        "ｷｰﾜｰﾄﾞ",
        "タグ"});
      this.comboBox1.Location = new System.Drawing.Point(271, 56);
      this.comboBox1.Name = "comboBox1";
      this.comboBox1.Size = new System.Drawing.Size(78, 23);
      this.comboBox1.TabIndex = 8;
      //
      // cancel_btn
      //
      this.cancel_btn.Enabled = false;
      this.cancel_btn.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
      this.cancel_btn.Location = new System.Drawing.Point(742, 55);
      this.cancel_btn.Name = "cancel_btn";
      this.cancel_btn.Size = new System.Drawing.Size(64, 23);
      this.cancel_btn.TabIndex = 14;
      this.cancel_btn.Text = "ｷｬﾝｾﾙ";
      this.cancel_btn.UseVisualStyleBackColor = true;
      this.cancel_btn.Click += new System.EventHandler(this.cancel_btn_Click);
      //
      // btn_ninki
      //
      this.btn_ninki.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
      this.btn_ninki.Location = new System.Drawing.Point(103, 28);
      this.btn_ninki.Name = "btn_ninki";
      this.btn_ninki.Size = new System.Drawing.Size(78, 23);
      this.btn_ninki.TabIndex = 2;
      this.btn_ninki.Text = "人気動画";
      this.btn_ninki.UseVisualStyleBackColor = true;
      this.btn_ninki.Click += new System.EventHandler(this.btn_ninki_Click);
      //
      // btn_come
      //
      this.btn_come.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
      this.btn_come.Location = new System.Drawing.Point(187, 28);
      this.btn_come.Name = "btn_come";
      this.btn_come.Size = new System.Drawing.Size(78, 23);
      this.btn_come.TabIndex = 3;
      this.btn_come.Text = "ｺﾒﾝﾄ数";
      this.btn_come.UseVisualStyleBackColor = true;
      this.btn_come.Click += new System.EventHandler(this.btn_come_Click);
      //
      // btn_sai
      //
      this.btn_sai.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
      this.btn_sai.Location = new System.Drawing.Point(271, 28);
      this.btn_sai.Name = "btn_sai";
      this.btn_sai.Size = new System.Drawing.Size(78, 23);
      this.btn_sai.TabIndex = 4;
      this.btn_sai.Text = "再生回数";
      this.btn_sai.UseVisualStyleBackColor = true;
      this.btn_sai.Click += new System.EventHandler(this.btn_sai_Click);
      //
      // btn_new
      //
      this.btn_new.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
      this.btn_new.Location = new System.Drawing.Point(354, 28);
      this.btn_new.Name = "btn_new";
      this.btn_new.Size = new System.Drawing.Size(78, 23);
      this.btn_new.TabIndex = 5;
      this.btn_new.Text = "新着動画";
      this.btn_new.UseVisualStyleBackColor = true;
      this.btn_new.Click += new System.EventHandler(this.btn_new_Click);
      //
      // btn_rireki
      //
      this.btn_rireki.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
      this.btn_rireki.Location = new System.Drawing.Point(437, 28);
      this.btn_rireki.Name = "btn_rireki";
      this.btn_rireki.Size = new System.Drawing.Size(78, 23);
      this.btn_rireki.TabIndex = 6;
      this.btn_rireki.Text = "視聴履歴";
      this.btn_rireki.UseVisualStyleBackColor = true;
      this.btn_rireki.Click += new System.EventHandler(this.btn_rireki_Click);
      //
      // webBrowser2
      //
      this.webBrowser2.Location = new System.Drawing.Point(15, 27);
      this.webBrowser2.MinimumSize = new System.Drawing.Size(1, 1);
      this.webBrowser2.Name = "webBrowser2";
      this.webBrowser2.Size = new System.Drawing.Size(29, 23);
      this.webBrowser2.TabIndex = 28;
      this.webBrowser2.Visible = false;
      //
      // Form1
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(772, 533);
      this.Controls.Add(this.btn_rireki);
      this.Controls.Add(this.btn_new);
      this.Controls.Add(this.btn_sai);
      this.Controls.Add(this.btn_come);
      this.Controls.Add(this.btn_ninki);
      this.Controls.Add(this.cancel_btn);
      this.Controls.Add(this.comboBox1);
      this.Controls.Add(this.btn_search);
      this.Controls.Add(this.btn_contents);
      this.Controls.Add(this.btn_clear);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.keyword_txt);
      this.Controls.Add(this.panel1);
      this.Controls.Add(this.progressBar1);
      this.Controls.Add(this.lgn_btn);
      this.Controls.Add(this.btn_next);
      this.Controls.Add(this.btn_back);
      this.Controls.Add(this.menuStrip1);
      this.Controls.Add(this.webBrowser2);
      this.Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
      this.KeyPreview = true;
      this.MainMenuStrip = this.menuStrip1;
      this.MinimumSize = new System.Drawing.Size(350, 200);
      this.Name = "Form1";
      this.Text = "ニコニコ動画コンテンツツール";
      this.Load += new System.EventHandler(this.Form1_Load);
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
      this.Resize += new System.EventHandler(this.form1_Resize);
      this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
      this.menuStrip1.ResumeLayout(false);
      this.menuStrip1.PerformLayout();
      this.panel1.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
