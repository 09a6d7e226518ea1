/*
 * Dialog for the login mail address and password held in the shared Config. The constructor fills
 * the boxes from Config, and Save copies both back and writes the whole file. The registration
 * button sends the main window's browser to the sign-up page.
 */
namespace WebBrowser {
  using System;
  using System.Windows.Forms;

  /// <summary>
  /// ログイン設定: the login mail address and password, kept in the settings.
  /// </summary>
  public class HomeForm : System.Windows.Forms.Form {
    private Config config = Config.GetInstance();

    public HomeForm() {
      InitializeComponent();
      this.mail_txt.Text = config.id;
      this.pass_txt.Text = config.pass;
    }

    private void save_btn_Click(object sender, EventArgs e) {
      config.id = this.mail_txt.Text;
      config.pass = this.pass_txt.Text;
      config.Save();
      this.Close();
    }

    private void cancel_btn_Click(object sender, EventArgs e) {
      this.Close();
    }

    /// <summary>
    /// Opens the registration page in the main window's browser.
    /// </summary>
    private void regist_btn_Click(object sender, EventArgs e) {
      // Navigation happens only when the dialog was shown with a Form1 owner. Without one, the
      // button just closes the form.
      Form1 owner = this.Owner as Form1;
      if(owner != null) {
        owner.webBrowser1.Navigate("https://secure.nicovideo.jp/secure/register");
      }
      this.Close();
    }

    private Label label1;
    private Label label2;
    private TextBox mail_txt;
    private TextBox pass_txt;
    private Button save_btn;
    private Button cancel_btn;
    private Button regist_btn;

    private void InitializeComponent() {
      this.label1 = new Label();
      this.label2 = new Label();
      this.mail_txt = new TextBox();
      this.pass_txt = new TextBox();
      this.save_btn = new Button();
      this.cancel_btn = new Button();
      this.regist_btn = new Button();
      this.label1.Location = new System.Drawing.Point(12, 15);
      this.label1.Size = new System.Drawing.Size(90, 20);
      this.label1.Text = "メールアドレス";
      this.label2.Location = new System.Drawing.Point(12, 45);
      this.label2.Size = new System.Drawing.Size(90, 20);
      this.label2.Text = "パスワード";
      this.mail_txt.Location = new System.Drawing.Point(105, 12);
      this.mail_txt.Size = new System.Drawing.Size(200, 20);
      this.pass_txt.Location = new System.Drawing.Point(105, 42);
      this.pass_txt.Size = new System.Drawing.Size(200, 20);
      this.pass_txt.UseSystemPasswordChar = true;
      this.regist_btn.Location = new System.Drawing.Point(12, 80);
      this.regist_btn.Size = new System.Drawing.Size(80, 23);
      this.regist_btn.Text = "新規登録";
      this.regist_btn.Click += new EventHandler(this.regist_btn_Click);
      this.save_btn.Location = new System.Drawing.Point(145, 80);
      this.save_btn.Size = new System.Drawing.Size(75, 23);
      this.save_btn.Text = "保存";
      this.save_btn.Click += new EventHandler(this.save_btn_Click);
      this.cancel_btn.Location = new System.Drawing.Point(230, 80);
      this.cancel_btn.Size = new System.Drawing.Size(75, 23);
      this.cancel_btn.Text = "キャンセル";
      this.cancel_btn.Click += new EventHandler(this.cancel_btn_Click);
      this.ClientSize = new System.Drawing.Size(320, 115);
      this.Controls.AddRange(new Control[] { this.label1, this.label2, this.mail_txt, this.pass_txt, this.regist_btn, this.save_btn, this.cancel_btn });
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Text = "ログイン設定";
    }
  }
}
