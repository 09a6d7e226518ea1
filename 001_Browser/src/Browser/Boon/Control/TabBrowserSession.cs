namespace Browser.Boon.Control
{
    /// <summary>
    /// 複数のタブを管理出来る履歴情報
    /// </summary>
    public class TabBrowserSession
    {
        /// <summary>
        /// 戻る履歴を保持する連想配列の配列
        /// </summary>
        public TravelLogEntry[] BackHistory;

        /// <summary>
        /// 進む履歴を保持する連想配列の配列
        /// </summary>
        public TravelLogEntry[] ForeHistory;

        /// <summary>
        /// 現在のページの情報を保持します
        /// </summary>
        public TravelLogEntry Current;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="browser">対象のブラウザ</param>
        public TabBrowserSession(WebBrowserEx browser)
        {
        }
    }
}
