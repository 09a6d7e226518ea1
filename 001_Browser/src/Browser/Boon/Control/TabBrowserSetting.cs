/*
 * Defines flag values for how a locked tab behaves, and a settings class that only declares
 * private fields for home page, title trimming, external browser, URL checks, proxy and locked-tab
 * behaviour, with no members yet that read or write them.
 */
namespace Browser.Boon.Control
{
    /// <summary>
    /// ロックされたタブの動作
    /// </summary>
    public enum TB_LockedTabBehavior : byte
    {
        AsNotLocked = 0,
        OpenNewOnNavigate = 1,
        IgnoreClose = 2,
        ReloadOnThis = 4,
        ForeBackOnThis = 8,
        /// <summary>
        /// 7 is OpenNewOnNavigate | IgnoreClose | ReloadOnThis (1 + 2 + 4), so ForeBackOnThis (8)
        /// is not part of this preset.
        /// </summary>
        BoonConpatible = 7,
    }

    /// <summary>
    /// TabBrowser設定管理クラス
    /// 複数のタブブラウザで共通のインスタンスを使用することで
    /// 一つの設定で複数のタブブラウザを管理させることが出来ます。
    /// </summary>
    public class TabBrowserSetting
    {
        #region メンバ変数
        private string homeUrl;
        private bool titleDeleteUse;
        private string titleDeleteStr;
        private string browserPath;
        private bool browserDefault;
        private bool urlCheckUse;
        private string[] urlCheckMatch;
        private bool proxyUse;
        private string proxyUrl;
        private string proxyBypass;
        private int proxyPort;
        private TB_LockedTabBehavior lockedTabBehavior;
        #endregion
    }
}
