/*
 * Keeps one settings object for the whole program. GetInstance loads it from config.xml on first
 * use, or uses the field defaults when that file is absent. A form that changes a field calls
 * Save, which writes every field back.
 */
namespace WebBrowser {
  using System;
  using System.IO;
  using System.Reflection;
  using System.Xml.Serialization;
  using NicoNico;

  /// <summary>
  /// The program's settings, kept in config.xml in the working folder through SerializeHelper.
  /// </summary>
  public class Config {
    private const string FileName = "config.xml";
    private static Config instance;

    /// <summary>
    /// Because of XmlIgnore this field is never stored or read back, so it always shows the running
    /// assembly's version.
    /// </summary>
    [XmlIgnore]
    public string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
    public string homeurl = "";
    public string cdisp_flg = "1";
    public string sound_flg = "1";
    public string id = "";
    public string pass = "";
    public string temp_baseDir = "temp";
    public string window_width = "";
    public string window_height = "";
    public string window_x = "";
    public string window_y = "";
    [XmlIgnore]
    public bool IsOpenEvent = false;

    public static Config GetInstance() {
      if(instance == null) {
        instance = File.Exists(FileName) ? (Config)SerializeHelper.XmlDeserialize(typeof(Config), FileName, false) : new Config();
      }
      return instance;
    }

    public void Save() {
      SerializeHelper.XmlSerialize(this, FileName, false);
    }
  }
}
