/*
 * Previews and saves the snippet files of one page. The caller first calls SetCFileName with the
 * page prefix and keyword folder. That fills the list from the temp folder and selects the first
 * entry, and the selection loads that file's text into the viewer. Save copies every listed file
 * into the owner Form1's base_dir under the keyword folder, overwriting same-named files, then
 * lists them.
 */
namespace WebBrowser {
  using System;
  using System.IO;
  using System.Text;
  using System.Windows.Forms;

  /// <summary>
  /// Shows the snippet files that Form1 made for one page in the temp folder, and saves them to
  /// the owner Form1's contents folder (base_dir), under the keyword.
  /// </summary>
  public class SettingForm3 : System.Windows.Forms.Form {
    private Config config = Config.GetInstance();
    private string keyword_dir = "";

    public SettingForm3() {
      InitializeComponent();
    }

    /// <summary>
    /// Lists the files of page ctn ("&lt;ctn&gt;&lt;NN&gt;.html") in the temp folder.
    /// </summary>
    public void SetCFileName(string ctn, string keyword_dir) {
      this.keyword_dir = keyword_dir;
      this.file_list.Items.Clear();
      // The pattern matches any name that starts with ctn. For example, ctn "p" lists "p01.html"
      // and "p02.html", but also "pq01.html". The names are then sorted.
      string[] files = Directory.GetFiles(config.temp_baseDir, ctn + "*.html");
      Array.Sort(files);
      foreach(string file in files) {
        this.file_list.Items.Add(Path.GetFileName(file));
      }
      if(this.file_list.Items.Count > 0) {
        this.file_list.SelectedIndex = 0;
      }
    }

    private void file_list_SelectedIndexChanged(object sender, EventArgs e) {
      if(this.file_list.SelectedItem != null) {
        // Files are read as code page 932 (Shift_JIS), so snippet files must be written in that
        // encoding to show correctly.
        this.html_txt.Text = File.ReadAllText(Path.Combine(config.temp_baseDir, (string)this.file_list.SelectedItem), Encoding.GetEncoding(932));
      }
    }

    private void save_btn_Click(object sender, EventArgs e) {
      // This step needs the dialog to have been shown with a Form1 owner.
      string dir = Path.Combine(((Form1)this.Owner).base_dir, keyword_dir);
      Directory.CreateDirectory(dir);
      StringBuilder made = new StringBuilder();
      foreach(string name in this.file_list.Items) {
        File.Copy(Path.Combine(config.temp_baseDir, name), Path.Combine(dir, name), true);
        made.Append("\r\n" + name);
      }
      MessageBox.Show(dir + "フォルダに次のファイルを作成しました" + made, "確認");
    }

    private void close_btn_Click(object sender, EventArgs e) {
      this.Close();
    }

    private ListBox file_list;
    private TextBox html_txt;
    private Button save_btn;
    private Button close_btn;

    private void InitializeComponent() {
      this.file_list = new ListBox();
      this.html_txt = new TextBox();
      this.save_btn = new Button();
      this.close_btn = new Button();
      this.file_list.Location = new System.Drawing.Point(12, 12);
      this.file_list.Size = new System.Drawing.Size(120, 300);
      this.file_list.SelectedIndexChanged += new EventHandler(this.file_list_SelectedIndexChanged);
      this.html_txt.Location = new System.Drawing.Point(140, 12);
      this.html_txt.Size = new System.Drawing.Size(440, 300);
      this.html_txt.Multiline = true;
      this.html_txt.ReadOnly = true;
      this.html_txt.ScrollBars = ScrollBars.Both;
      this.save_btn.Location = new System.Drawing.Point(420, 320);
      this.save_btn.Size = new System.Drawing.Size(75, 23);
      this.save_btn.Text = "保存";
      this.save_btn.Click += new EventHandler(this.save_btn_Click);
      this.close_btn.Location = new System.Drawing.Point(505, 320);
      this.close_btn.Size = new System.Drawing.Size(75, 23);
      this.close_btn.Text = "閉じる";
      this.close_btn.Click += new EventHandler(this.close_btn_Click);
      this.ClientSize = new System.Drawing.Size(592, 355);
      this.Controls.AddRange(new Control[] { this.file_list, this.html_txt, this.save_btn, this.close_btn });
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Text = "コンテンツ作成";
    }
  }
}
