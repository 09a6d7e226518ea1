/*
 * Constants for three folder and search entries by index 0 to 2 with their Japanese display names,
 * plus three start-up modes.
 */
using System.Windows.Forms;

namespace Browser{
    class BoonDefine
    {
        /// <summary>
        /// Each index pairs with the name constant that shares its prefix.
        /// </summary>
        public const int DOWNLOAD_FOLDER_INDEX = 0;
        public const int SAVE_FOLDER_INDEX = 1;
        public const int SEARCH_FILES_INDEX = 2;

        public const string DOWNLOAD_FOLDER_NAME = "ダウンロード";
        public const string SAVE_FOLDER_NAME = "保存先フォルダ";
        public const string SEARCH_FILES_NAME = "ファイル検索";
        
        public const int START_UP_STATUS_OPEN_PREVIOUS_TAB = 0;
        public const int START_UP_STATUS_OPEN_HOME_URL = 1;
        public const int START_UP_STATUS_OPEN_LOCKED_TAB = 2;
    }
}
