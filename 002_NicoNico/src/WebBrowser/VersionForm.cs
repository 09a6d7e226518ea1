/*
 * About box. After construction the caller must call setForm1, which copies the main window's
 * title and the version from Config. Until then both labels stay empty.
 */
namespace WebBrowser {
  using System;
  using System.Windows.Forms;

  /// <summary>
  /// バージョン情報: the program's title and version.
  /// </summary>
  public class VersionForm : System.Windows.Forms.Form {
    public VersionForm() {
      InitializeComponent();
    }

    public void setForm1(Form1 form1) {
      this.title_lbl.Text = form1.Text;
      this.version_lbl.Text = "Version " + Config.GetInstance().version;
    }

    private void ok_btn_Click(object sender, EventArgs e) {
      this.Close();
    }

    private Label title_lbl;
    private Label version_lbl;
    private Button ok_btn;

    private void InitializeComponent() {
      this.title_lbl = new Label();
      this.version_lbl = new Label();
      this.ok_btn = new Button();
      this.title_lbl.Location = new System.Drawing.Point(12, 15);
      this.title_lbl.Size = new System.Drawing.Size(260, 20);
      this.version_lbl.Location = new System.Drawing.Point(12, 40);
      this.version_lbl.Size = new System.Drawing.Size(260, 20);
      this.ok_btn.Location = new System.Drawing.Point(197, 70);
      this.ok_btn.Size = new System.Drawing.Size(75, 23);
      this.ok_btn.Text = "OK";
      this.ok_btn.Click += new EventHandler(this.ok_btn_Click);
      this.ClientSize = new System.Drawing.Size(284, 105);
      this.Controls.AddRange(new Control[] { this.title_lbl, this.version_lbl, this.ok_btn });
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Text = "バージョン情報";
    }
  }
}
