namespace WebBrowser {
  using System;
  using System.IO;
  using System.Media;

  /// <summary>
  /// Plays sound\&lt;no&gt;.wav while sound is on in the settings. A missing file or device is ignored.
  /// </summary>
  public class Sound {
    private static Sound instance = new Sound();

    public static Sound GetInstance() {
      return instance;
    }

    public void Play(int no) {
      if(!"1".Equals(Config.GetInstance().sound_flg)) {
        return;
      }
      // Mono's player spins without end on a machine with no sound device, so none is started there.
      if(Environment.OSVersion.Platform == PlatformID.Unix && !Directory.Exists("/dev/snd")) {
        return;
      }
      try {
        new SoundPlayer(Path.Combine("sound", no + ".wav")).Play();
      } catch(Exception) {
      }
    }
  }
}
