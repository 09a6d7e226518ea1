/*
 * Checkbox dialog for one yes/no setting. The public constructor binds it to cdisp_flg. Subclasses
 * use the protected constructor and override SaveSetting to bind another flag. Save applies the
 * choice, writes the whole Config and closes.
 */
namespace WebBrowser {
  using System;
  using System.Windows.Forms;

  /// <summary>
  /// コンテンツ設定: whether snippets are made on every matching page (cdisp_flg "0").
  /// SoundForm shows its own setting on the same screen.
  /// </summary>
  public class SettingForm : System.Windows.Forms.Form {
    protected Config config = Config.GetInstance();

    public SettingForm() : this("コンテンツ設定", "ページを開くたびにコンテンツを自動で作成する") {
      this.setting_chk.Checked = "0".Equals(config.cdisp_flg);
    }

    protected SettingForm(string title, string caption) {
      InitializeComponent();
      this.Text = title;
      this.setting_chk.Text = caption;
    }

    /// <summary>
    /// The mapping is inverted: checked stores "0" and unchecked stores "1", matching how the
    /// constructor reads the flag.
    /// </summary>
    protected virtual void SaveSetting(bool on) {
      config.cdisp_flg = on ? "0" : "1";
    }

    private void save_btn_Click(object sender, EventArgs e) {
      SaveSetting(this.setting_chk.Checked);
      config.Save();
      this.Close();
    }

    private void cancel_btn_Click(object sender, EventArgs e) {
      this.Close();
    }

    protected CheckBox setting_chk;
    private Button save_btn;
    private Button cancel_btn;

    private void InitializeComponent() {
      this.setting_chk = new CheckBox();
      this.save_btn = new Button();
      this.cancel_btn = new Button();
      this.setting_chk.Location = new System.Drawing.Point(12, 12);
      this.setting_chk.Size = new System.Drawing.Size(290, 24);
      this.save_btn.Location = new System.Drawing.Point(145, 45);
      this.save_btn.Size = new System.Drawing.Size(75, 23);
      this.save_btn.Text = "保存";
      this.save_btn.Click += new EventHandler(this.save_btn_Click);
      this.cancel_btn.Location = new System.Drawing.Point(230, 45);
      this.cancel_btn.Size = new System.Drawing.Size(75, 23);
      this.cancel_btn.Text = "キャンセル";
      this.cancel_btn.Click += new EventHandler(this.cancel_btn_Click);
      this.ClientSize = new System.Drawing.Size(320, 80);
      this.Controls.AddRange(new Control[] { this.setting_chk, this.save_btn, this.cancel_btn });
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
    }
  }
}
