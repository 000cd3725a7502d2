/*
 * Lists the journal records that imagetext reads from each opened .jpg file, one row per record.
 * From this list the user can convert records with a rule CSV or a plugin, sort the rows and check
 * for receipts entered twice. Every action that changes files ends in LoadList, which rereads all
 * of _Files and rebuilds the rows rather than editing them. Each row's Tag is a ListItemInfo with
 * the file path and record uid. Conversions that change a file are counted per "path/uid" key in
 * _ConvertCount, and LoadList colors rows from those counts when the background option is on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using ImageTextLib;
using OCRJsonLib;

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
            // GetDuplicates keys its groups on this value, so rows are treated as one receipt when
            // their joined text hashes alike. For example, Date "3/1", Amount "500" and Company
            // "Shop" hash the string "3/1/500/Shop".
            get { return $"{Date}/{Amount}/{Company}".GetHashCode(); }
        }

        /// <summary>
        /// 空判定.
        /// </summary>
        public bool IsBlank {
            get {
                // True only when all three fields are empty, as in the blank row LoadList makes
                // for a file with no records. GetDuplicates skips such rows, so they never form a
                // group.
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
            // Counts one entry per added path, so a file appears twice when two of its records
            // match.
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
        /// <summary>
        /// _column is the ListView column index, and column 2 holds the amount.
        /// </summary>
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

            // Amounts are compared as integers parsed from the raw string that LoadList stores in
            // SubItems[2].Tag, so 900 sorts before 1200, where text order would put "1200" first.
            // If either tag is null or not an int, the pair falls back to the text compare below.
            if (_column == 2) {
                if (itemx.SubItems[_column].Tag != null && itemy.SubItems[_column].Tag != null) {
                    if (int.TryParse(itemx.SubItems[_column].Tag.ToString(), out r)
                            && int.TryParse(itemy.SubItems[_column].Tag.ToString(), out ry)) {
                        return r.CompareTo(ry) * (_order == SortOrder.Ascending ? 1 : -1);
                    }
                }
            }
            // string.Compare is culture-sensitive here, and the result is negated for descending
            // order.
            return string.Compare(itemx.SubItems[_column].Text, itemy.SubItems[_column].Text) * (_order == SortOrder.Ascending ? 1 : -1);
        }
    }

    /// <summary>
    /// メイン画面.
    /// </summary>
    public partial class Main : Form {
        /// <summary>起動時に更新を確認するか</summary>
        private bool _IsUpdate;
        /// <summary>一覧に読み込んだ画像ファイル</summary>
        private List<string> _Files = new List<string>();
        /// <summary>設定</summary>
        private ConfigEx _Config = new ConfigEx(Const.APP_NAME);
        /// <summary>レコードごとの変換回数（ファイルパス/データ識別子）</summary>
        private Dictionary<string, int> _ConvertCount = new Dictionary<string, int>();
        /// <summary>
        /// -1 means no column has been sorted yet, so the first click on any column sorts
        /// ascending.
        /// </summary>
        private int _SortColumn = -1;
        private bool _SortAsc = true;

        public Main(bool IsUpdate) {
            InitializeComponent();
            _IsUpdate = IsUpdate;
            // Restores the saved background option before any rows exist. LoadPlugins then fills
            // the plugin menu while the splash window is still showing.
            toolBgChange.Checked = _Config.getBool(Const.SETTINGS_CSV_BG_CHANGE);
            LoadPlugins();
        }

        private void Main_Shown(object sender, EventArgs e) {
            if (!_IsUpdate) {
                return;
            }
            UpdateController update = new UpdateController();
            // The && means the question is asked only when update.xml lists a version above
            // Const.VERSION with a non-empty file value and the installer download succeeded. A
            // Yes then starts UpdateExec and closes this form.
            if (update.UpdateCheck()
                    && MessageBox.Show("新しいバージョンがあります。更新しますか？", Const.APP_NAME, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                update.UpdateExec();
                Close();
            }
        }

        private void toolOpen_Click(object sender, EventArgs e) {
            using (OpenFileDialog dlg = new OpenFileDialog { Filter = "JPEG (*.jpg)|*.jpg", Multiselect = true }) {
                if (dlg.ShowDialog(this) == DialogResult.OK) {
                    OpenFiles(dlg.FileNames);
                }
            }
        }

        /// <summary>
        /// 画像ファイルを開いて一覧に表示.
        /// </summary>
        public void OpenFiles(string[] Files) {
            // Replaces the previous selection rather than extending it, so files opened earlier
            // drop out of the list and out of RunPlugin.
            _Files = Files.ToList();
            LoadList();
        }

        /// <summary>
        /// 画像の仕訳を読み直して一覧を作り直す.
        /// </summary>
        public void LoadList() {
            imagetext text = new imagetext();
            listJournal.BeginUpdate();
            listJournal.Items.Clear();
            foreach (string file in _Files) {
                JournalModel journal = new JournalModel();
                journal.Load(text.ReadText(file));
                // A file with no records still gets one blank row with an empty DataID, so it
                // stays visible. Convert and GetDuplicates both skip such rows.
                if (journal.Record.Count == 0) {
                    listJournal.Items.Add(new ListViewItem(new string[] { Path.GetFileName(file), "", "", "", "", "", "" }) { Tag = new ListItemInfo(file) });
                }
                foreach (Dictionary<string, string> record in journal.Record) {
                    ListItemInfo info = new ListItemInfo(file, GetValue(record, "uid"));
                    // The comparer's column 2 and GetDuplicates' columns 1 to 3 depend on this
                    // column order: file, date, amount, company, summary, debit, credit.
                    ListViewItem item = new ListViewItem(new string[] { Path.GetFileName(file), GetValue(record, "date"), GetValue(record, "amount"), GetValue(record, "company"), GetValue(record, "summary"), GetValue(record, "account_debit"), GetValue(record, "account_credit") }) { Tag = info };
                    item.SubItems[2].Tag = GetValue(record, "amount");
                    int count;
                    // Any stored count marks the record as converted. With the option on, a count
                    // of 1 gets the ON colors and 2 or more gets the OFF colors; records that were
                    // never changed keep the default color.
                    if (_ConvertCount.TryGetValue(file + "/" + info.DataID, out count)) {
                        info.IsLoad = true;
                        if (_Config.getBool(Const.SETTINGS_CSV_BG_CHANGE)) {
                            item.BackColor = count == 1
                                ? _Config.getColor(Const.SETTINGS_CSV_ON_CHANGE_BGCOLOR_R, Const.SETTINGS_CSV_ON_CHANGE_BGCOLOR_G, Const.SETTINGS_CSV_ON_CHANGE_BGCOLOR_B)
                                : _Config.getColor(Const.SETTINGS_CSV_OFF_CHANGE_BGCOLOR_R, Const.SETTINGS_CSV_OFF_CHANGE_BGCOLOR_G, Const.SETTINGS_CSV_OFF_CHANGE_BGCOLOR_B);
                        }
                    }
                    listJournal.Items.Add(item);
                }
            }
            listJournal.EndUpdate();
        }

        private static string GetValue(Dictionary<string, string> Record, string Key) {
            // A missing key reads as an empty cell instead of throwing KeyNotFoundException.
            return Record.ContainsKey(Key) ? Record[Key] : string.Empty;
        }

        private void listJournal_ColumnClick(object sender, ColumnClickEventArgs e) {
            // A click on a new column starts ascending, and repeat clicks on the same column
            // alternate, so three clicks give ascending, descending, ascending. Assigning the new
            // comparer re-sorts the list.
            _SortAsc = e.Column != _SortColumn || !_SortAsc;
            _SortColumn = e.Column;
            listJournal.ListViewItemSorter = new ListViewItemComparer(e.Column, _SortAsc);
        }

        private void listJournal_SelectedIndexChanged(object sender, EventArgs e) {
            if (listJournal.SelectedItems.Count > 0) {
                // Only the first selected row's path is passed on; with nothing selected the
                // previous image stays.
                imageView.Image = ((ListItemInfo)listJournal.SelectedItems[0].Tag).FilePath;
            }
        }

        /// <summary>
        /// Both buttons share ConvertFiles and differ only in which converter supplies the loader
        /// and the updater.
        /// </summary>
        private void toolConvert_Click(object sender, EventArgs e) {
            ConverterEx converter = new ConverterEx();
            ConvertFiles(converter.LoadConvertCSV, converter.UpdateValue);
        }

        private void toolBatchUpdate_Click(object sender, EventArgs e) {
            Converter converter = new Converter();
            ConvertFiles(converter.LoadConvertCSV, converter.UpdateValue);
        }

        /// <summary>
        /// 変換ルールのCSVを選んで読み込み、一覧のレコードを変換.
        /// </summary>
        private void ConvertFiles(Func<string, bool> LoadConvertCSV, Action<string, string> UpdateValue) {
            using (OpenFileDialog dlg = new OpenFileDialog { Filter = "CSV (*.csv)|*.csv" }) {
                if (dlg.ShowDialog(this) != DialogResult.OK) {
                    return;
                }
                bool isLoad;
                try {
                    // An exception while loading is handled like a false result: the user gets one
                    // message and no record is touched.
                    isLoad = LoadConvertCSV(dlg.FileName);
                } catch {
                    isLoad = false;
                }
                if (!isLoad) {
                    MessageBox.Show("変換ファイルを読み込めませんでした。", Const.APP_NAME, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }
            Convert(UpdateValue);
        }

        /// <summary>
        /// 一覧の各レコードを変換して一覧を読み直す.
        /// </summary>
        public void Convert(Action<string, string> UpdateValue) {
            imagetext text = new imagetext();
            foreach (ListViewItem item in listJournal.Items) {
                ListItemInfo info = (ListItemInfo)item.Tag;
                // Rows without a uid have nothing to update.
                if (string.IsNullOrEmpty(info.DataID)) {
                    continue;
                }
                string before = text.ReadText(info.FilePath);
                UpdateValue(info.FilePath, info.DataID);
                // The file text is compared before and after UpdateValue, so a record is counted
                // only when a rule really changed it. A first change turns a missing key into 1,
                // because TryGetValue leaves count at 0, and a second change makes it 2.
                if (text.ReadText(info.FilePath) != before) {
                    string key = info.FilePath + "/" + info.DataID;
                    int count;
                    _ConvertCount.TryGetValue(key, out count);
                    _ConvertCount[key] = count + 1;
                }
            }
            // Rebuilds the rows so the new values and colors appear.
            LoadList();
        }

        /// <summary>
        /// 日付・金額・取引先が同じレコードをまとめ、二重入力の疑いのあるものを返す.
        /// </summary>
        public List<ReceiptCheckData> GetDuplicates() {
            // Rows are grouped by their displayed date, amount and company. The first row with a
            // given key becomes the group, and every row, that one included, adds its file path.
            Dictionary<int, ReceiptCheckData> groups = new Dictionary<int, ReceiptCheckData>();
            foreach (ListViewItem item in listJournal.Items) {
                ReceiptCheckData data = new ReceiptCheckData { Date = item.SubItems[1].Text, Amount = item.SubItems[2].Text, Company = item.SubItems[3].Text };
                if (data.IsBlank) {
                    continue;
                }
                if (!groups.ContainsKey(data.Hash)) {
                    groups.Add(data.Hash, data);
                }
                groups[data.Hash].AddFile(((ListItemInfo)item.Tag).FilePath);
            }
            // Two rows sharing all three values give one group of two paths and are reported. A
            // row whose amount differs forms a group of one and is dropped.
            return groups.Values.Where(d => d.Count() > 1).ToList();
        }

        private void toolCheck_Click(object sender, EventArgs e) {
            List<ReceiptCheckData> duplicates = GetDuplicates();
            // Each group becomes one line, "date amount company: file, file", using file names
            // without their folders.
            MessageBox.Show(duplicates.Count == 0
                ? "二重入力の疑いのある領収書はありません。"
                : string.Join("\r\n", duplicates.Select(d => string.Format("{0} {1} {2}: {3}", d.Date, d.Amount, d.Company, string.Join(", ", d.FileName.Select(Path.GetFileName))))),
                "入力チェック");
        }

        private void toolBgChange_CheckedChanged(object sender, EventArgs e) {
            // Saves the option and rebuilds the list so the row colors switch at once; this
            // rereads every file.
            _Config.SetValue(Const.SETTINGS_CSV_BG_CHANGE, toolBgChange.Checked);
            LoadList();
        }

        /// <summary>
        /// 実行ファイルと同じ場所の plugins フォルダからコンバートプラグインを読み込む.
        /// </summary>
        private void LoadPlugins() {
            // The folder is looked up under the application base directory, and without it no
            // plugin menu items are added.
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins");
            if (!Directory.Exists(folder)) {
                return;
            }
            foreach (string file in Directory.GetFiles(folder, "*.dll")) {
                foreach (Type type in System.Reflection.Assembly.LoadFrom(file).GetExportedTypes()) {
                    // Only public, non-abstract classes implementing ConvertPluginInterface are
                    // created, each through its parameterless constructor. Each one gets a menu
                    // item titled with its ConverterName.
                    if (type.IsClass && !type.IsAbstract && typeof(ConvertPluginInterface).IsAssignableFrom(type)) {
                        ConvertPluginInterface plugin = (ConvertPluginInterface)Activator.CreateInstance(type);
                        // plugin is declared inside the loop, so each item's lambda captures its
                        // own instance.
                        toolPlugins.DropDownItems.Add(plugin.ConverterName, null, (s, e) => RunPlugin(plugin));
                    }
                }
            }
        }

        /// <summary>
        /// 一覧の各画像の仕訳をプラグインで変換して書き戻す.
        /// </summary>
        private void RunPlugin(ConvertPluginInterface Plugin) {
            imagetext text = new imagetext();
            // Walks _Files rather than the rows, so each opened file is handled once whatever its
            // record count. Files with empty text are skipped.
            foreach (string file in _Files) {
                string note = text.ReadText(file);
                if (string.IsNullOrEmpty(note)) {
                    continue;
                }
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(note);
                // The plugin edits the parsed XML in place, and the result goes back to AddText
                // for the same file. _ConvertCount is not touched, so plugin changes leave row
                // colors as they were.
                Plugin.Convert(doc);
                text.AddText(file, doc.OuterXml);
            }
            LoadList();
        }
    }
}
