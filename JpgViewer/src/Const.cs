/*
 * Holds the application name, the release number and the string keys for saved settings, plus two
 * enums. Main builds its ConfigEx from APP_NAME and goes through it for the CSV background keys:
 * it reads SETTINGS_CSV_BG_CHANGE as an on/off flag and passes each R/G/B trio of keys together to
 * getColor. UpdateController compares VERSION with the number in update.xml and reports an update
 * only when the published number is greater. The key strings are the names handed to ConfigEx, so
 * changing one changes which stored entry is read or written.
 */
using System.Windows.Forms;

namespace JpgViewer {
    /// <summary>
    /// 定数クラス.
    /// </summary>
    public static class Const {
        /// <summary>アプリケーション名</summary>
        public const string APP_NAME = "SPRAI";
        /// <summary>アプリケーションバージョン</summary>
        public const int VERSION = 43;
        /// <summary>履歴保存項目摘要</summary>
        public const string CONFIG_HISTORY_SUMMARY = "history_summary";
        /// <summary>履歴保存項目借方勘定科目</summary>
        public const string CONFIG_HISTORY_ACCOUNT_DEBIT = "history_account_debit";
        /// <summary>履歴保存項目借方補助科目</summary>
        public const string CONFIG_HISTORY_SUBACCOUNT_DEBIT = "history_subaccount_debit";
        /// <summary>履歴保存項目借方部門</summary>
        public const string CONFIG_HISTORY_DEPARTMENT_DEBIT = "history_department_debit";
        /// <summary>履歴保存項目貸方勘定科目</summary>
        public const string CONFIG_HISTORY_ACCOUNT_CREDIT = "history_account_credit";
        /// <summary>履歴保存項目貸方補助科目</summary>
        public const string CONFIG_HISTORY_SUBACCOUNT_CREDIT = "history_subaccount_credit";
        /// <summary>履歴保存項目貸方部門</summary>
        public const string CONFIG_HISTORY_DEPARTMENT_CREDIT = "history_department_credit";
        /// <summary>履歴保存項目貸方課税区分</summary>
        public const string CONFIG_HISTORY_CTAX = "history_ctax";
        /// <summary>ツリー表示設定</summary>
        public const string SETTINGS_TREE_ISSHOW = "settings_istreeshow";
        /// <summary>展開リストサジェスト設定</summary>
        public const string SETTINGS_SUBSELECT = "settings_subselect";
        /// <summary>背景色R</summary>
        public const string SETTINGS_BGCOLOR_R = "settings_bg_r";
        /// <summary>背景色G</summary>
        public const string SETTINGS_BGCOLOR_G = "settings_bg_g";
        /// <summary>背景色Ｂ</summary>
        public const string SETTINGS_BGCOLOR_B = "settings_bg_b";
        /// <summary>データ入力画面入力コードにTabで移動設定</summary>
        public const string SETTINGS_TAB_ISINPUTCODE = "settings_isinputcode";
        /// <summary>データ入力画面ファイル名にTabで移動設定</summary>
        public const string SETTINGS_TAB_ISFILENAME = "settings_isfilename";
        /// <summary>EnterボタンでTabと同様の機能を実行させる</summary>
        public const string SETTINGS_ENTER_MOVE = "settings_enter_move";
        /// <summary>補助科目Tab移動設定</summary>
        public const string SETTINGS_TAB_SUBACCOUNT = "settings_tab_subaccount";
        /// <summary>部門Tab移動</summary>
        public const string SETTINGS_TAB_DEPARTMENT = "settings_tab_department";
        /// <summary>課税区分Tab移動設定</summary>
        public const string SETTINGS_TAB_CTAX = "settings_tab_ctax";
        /// <summary>CSV出力時のバックグラウンド色を変化させる機能</summary>
        public const string SETTINGS_CSV_BG_CHANGE = "settings_csv_bg";
        /// <summary>【初回変換時】CSV出力時のバックグラウンド色設定 赤番号</summary>
        public const string SETTINGS_CSV_ON_CHANGE_BGCOLOR_R = "settings_csv_on_r";
        /// <summary>【初回変換時】CSV出力時のバックグラウンド色設定 緑番号</summary>
        public const string SETTINGS_CSV_ON_CHANGE_BGCOLOR_G = "settings_csv_on_g";
        /// <summary>【初回変換時】CSV出力時のバックグラウンド色設定 青番号</summary>
        public const string SETTINGS_CSV_ON_CHANGE_BGCOLOR_B = "settings_csv_on_b";
        /// <summary>【再変換時】CSV出力時のバックグラウンド色設定 赤番号</summary>
        public const string SETTINGS_CSV_OFF_CHANGE_BGCOLOR_R = "settings_csv_off_r";
        /// <summary>【再変換時】CSV出力時のバックグラウンド色設定 緑番号</summary>
        public const string SETTINGS_CSV_OFF_CHANGE_BGCOLOR_G = "settings_csv_off_g";
        /// <summary>【再変換時】CSV出力時のバックグラウンド色設定 青番号</summary>
        public const string SETTINGS_CSV_OFF_CHANGE_BGCOLOR_B = "settings_csv_off_b";


    }

    /// <summary>
    /// Members take implicit values in declaration order, starting with ALL at 0, so inserting or
    /// moving a member shifts the number of every later one. The debit group and the credit group
    /// list account, subaccount, department and CTAX in the same order.
    /// </summary>
    public enum SEARCH_TARGET {
        ALL,
        DATE,
        AMOUNT,
        COMPANY,
        SUMMARY,
        DEBIT_ACCOUNT,
        DEBIT_SUBACCOUNT,
        DEBIT_DEPARTMENT,
        DEBIT_CTAX,
        CREDIT_ACCOUNT,
        CREDIT_SUBACCOUNT,
        CREDIT_DEPARTMENT,
        CREDIT_CTAX
    }

    /// <summary>
    /// Values are explicit, so ERR casts to -1 and the rest to 0, 1 and 2 whatever the member
    /// order. ERR is the only negative value.
    /// </summary>
    public enum UPDATE_TYPE {
        ERR = -1,
        NO_UPDATE = 0,
        BLANK_UPDATE = 1,
        ALL_UPDATE = 2,
    }
}
