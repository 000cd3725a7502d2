using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows.Forms;


namespace JpgViewer {
    /// <summary>
    /// 入力チェック一時データ管理クラス.
    /// </summary>
    public class ReceiptCheckData {
        /// <summary>ファイルリスト</summary>
        public List<string> FileName = new List<string>();
        /// <summary>伝票日付</summary>
        public string Date = string.Empty;
        /// <summary>金額</summary>
        public string Amount = string.Empty;
        /// <summary>取引先</summary>
        public string Company = string.Empty;

        /// <summary>
        /// ハッシュ値.
        /// </summary>
        public int Hash {
            get { return $"{Date}/{Amount}/{Company}".GetHashCode(); }
        }

        /// <summary>
        /// 空判定.
        /// </summary>
        public bool IsBlank {
            get {
                return string.IsNullOrEmpty(Date)
                    && string.IsNullOrEmpty(Amount)
                    && string.IsNullOrEmpty(Company);
            }
        }

        /// <summary>
        /// 画像ファイルを追加.
        /// </summary>
        /// <param name="FileName">ファイルパス</param>
        public void AddFile(string FileName) {
            this.FileName.Add(FileName);
        }

        /// <summary>
        /// ファイル数を返す.
        /// </summary>
        /// <returns>ファイル数</returns>
        public int Count() {
            return FileName.Count();
        }
    }

    public class BatchItemInfo {
        public string Company;
        public string Summary;
        public string Debit;
        public string Credit;
        public BatchItemInfo(string Company, string Summary, string Debit, string Credit) {
            this.Company = Company;
            this.Summary = Summary;
            this.Debit = Debit;
            this.Credit = Credit;
        }
    }

    /// <summary>
    /// 一覧情報クラス.
    /// </summary>
    public class ListItemInfo {
        public ListItemInfo() {
        }
        public ListItemInfo(string FilePath) {
            this.FilePath = FilePath;
        }
        public ListItemInfo(string FilePath, string DataID) {
            this.FilePath = FilePath;
            this.DataID = DataID;
        }

        /// <summary>エントリ済みフラグ</summary>
        public bool IsLoad = false;
        /// <summary>ステータスフラグ</summary>
        public bool IsOK = true;
        /// <summary>ファイルパス</summary>
        public string FilePath = string.Empty;
        /// <summary>データ識別子</summary>
        public string DataID = string.Empty;
        /// <summary>キー用識別子</summary>
        public string ParentDataID = string.Empty;
    }

    /// <summary>
    /// ListView用並び順比較クラス.
    /// </summary>
    public class ListViewItemComparer : System.Collections.IComparer {
        private int _column;
        private SortOrder _order;

        public ListViewItemComparer(int col, bool IsAsc) {
            _order = IsAsc ? SortOrder.Ascending : SortOrder.Descending;
            _column = col;
        }

        public int Compare(object x, object y) {
            ListViewItem itemx = (ListViewItem)x;
            ListViewItem itemy = (ListViewItem)y;

            int r, ry;

            if (_column == 2) {
                if (itemx.SubItems[_column].Tag != null && itemy.SubItems[_column].Tag != null) {
                    if (int.TryParse(itemx.SubItems[_column].Tag.ToString(), out r)
                            && int.TryParse(itemy.SubItems[_column].Tag.ToString(), out ry)) {
                        return r.CompareTo(ry) * (_order == SortOrder.Ascending ? 1 : -1);
                    }
                }
            }
            return string.Compare(itemx.SubItems[_column].Text, itemy.SubItems[_column].Text) * (_order == SortOrder.Ascending ? 1 : -1);
        }
    }
}
