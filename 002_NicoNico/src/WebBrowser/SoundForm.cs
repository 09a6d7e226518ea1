namespace WebBrowser {
  /// <summary>
  /// 音設定: turns the sounds on or off (sound_flg "1" = on).
  /// </summary>
  public class SoundForm : SettingForm {
    public SoundForm() : base("音設定", "効果音を鳴らす") {
      this.setting_chk.Checked = "1".Equals(config.sound_flg);
    }

    protected override void SaveSetting(bool on) {
      config.sound_flg = on ? "1" : "0";
    }
  }
}
