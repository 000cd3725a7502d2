/*
 * Exercises the JpgViewer form and its converters on JPEGs that carry a journal note of record
 * elements. JpegWithNote writes the note with imagetext, and Main.OpenFiles lists one row per
 * record in the private listJournal. Convert passes each listed record to a converter's
 * UpdateValue, which rewrites the note in the file, and ReadRecord parses a note back through
 * JournalModel. Column reads row texts by subitem: 2 is amount, 3 company, 4 summary, 5 debit and
 * 6 credit account. Further tests cover plug-ins from the plugins folder, ConfigEx settings and
 * UpdateController against a local HTTP server.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using ImageTextLib;
using JpgViewer;
using OCRJsonLib;
using Xunit;

namespace Apps.Tests
{
    /// <summary>A plug-in for the loader test: it upper-cases every summary.</summary>
    public class UpperSummaryPlugin : ConvertPluginInterface
    {
        /// <summary>
        /// The name becomes the text of this plug-in's item under the toolPlugins menu, which is
        /// how the loader test finds it.
        /// </summary>
        public string ConverterName { get { return "UpperSummary"; } }

        public void Convert(XmlDocument Value)
        {
            // The XPath finds summary elements anywhere in the note, in whatever record they are.
            foreach (XmlNode node in Value.SelectNodes("//summary"))
            {
                node.InnerText = node.InnerText.ToUpper();
            }
        }
    }

    public class JpgViewerTests
    {
        static string Record(string Uid, string Date, string Amount, string Company, string Extra = "")
        {
            // Extra is placed inside the record after company, for fields such as summary or the
            // accounts.
            return string.Format("<record><uid>{0}</uid><date>{1}</date><amount>{2}</amount><company>{3}</company>{4}</record>", Uid, Date, Amount, Company, Extra);
        }

        static string JpegWithNote(params string[] Records)
        {
            string path = ImageTextTests.MakeJpeg();
            new imagetext().AddText(path, "<journal>" + string.Concat(Records) + "</journal>");
            return path;
        }

        static string Csv(string Text)
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".csv");
            // Rule files are written in Shift_JIS, and each call gets its own file so tables from
            // earlier loads can't be reread.
            File.WriteAllText(path, Text, Encoding.GetEncoding("Shift_JIS"));
            return path;
        }

        static Dictionary<string, string> ReadRecord(string Path, int Index)
        {
            var model = new JournalModel();
            model.Load(new imagetext().ReadText(Path));
            return model.Record[Index];
        }

        static ListView List(Main Form)
        {
            return SolLibTests.Field<ListView>(Form, "listJournal");
        }

        static List<string> Column(Main Form, int Index)
        {
            return List(Form).Items.Cast<ListViewItem>().Select(i => i.SubItems[Index].Text).ToList();
        }

        [Fact]
        public void OpenListsEveryRecordOfTheFiles()
        {
            // File c has no note, yet it still gets one row with empty fields; rows follow file
            // order and then record order within a file.
            string a = JpegWithNote(Record("1", "2026/12/01", "10", "A商店"), Record("2", "2026/12/02", "9", "B社"));
            string b = JpegWithNote(Record("7", "2026/12/03", "1200", "C社"));
            string c = ImageTextTests.MakeJpeg();
            var main = new Main(false);

            main.OpenFiles(new[] { a, b, c });

            Assert.Equal(new[] { "10", "9", "1200", "" }, Column(main, 2));
            Assert.Equal(Path.GetFileName(c), List(main).Items[3].Text);
            Assert.Equal("", List(main).Items[3].SubItems[1].Text);
            // Each row's Tag links back to its file and its record's uid, and the amount subitem
            // keeps the raw amount in its own Tag.
            var info = (ListItemInfo)List(main).Items[2].Tag;
            Assert.Equal(b, info.FilePath);
            Assert.Equal("7", info.DataID);
            Assert.Equal("1200", List(main).Items[2].SubItems[2].Tag);
        }

        [Fact]
        public void ColumnClickSortsAndASecondClickReverses()
        {
            var main = new Main(false);
            main.Show();
            main.OpenFiles(new[] { JpegWithNote(Record("1", "d", "10", "b"), Record("2", "d", "9", "c"), Record("3", "d", "100", "a")) });
            // The private column handler is called through reflection with a null sender, as a
            // header click would call it.
            var click = new Action<int>(column => typeof(Main).GetMethod("listJournal_ColumnClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(main, new object[] { null, new ColumnClickEventArgs(column) }));

            // Amounts sort as numbers (9, 10, 100) and not as text, which would give 10, 100, 9. A
            // second click on the same column reverses the order, and company sorts as text.
            click(2);
            Assert.Equal(new[] { "9", "10", "100" }, Column(main, 2));
            click(2);
            Assert.Equal(new[] { "100", "10", "9" }, Column(main, 2));
            click(3);
            Assert.Equal(new[] { "a", "b", "c" }, Column(main, 3));
            main.Close();
        }

        [Fact]
        public void JournalModelRoundTrip()
        {
            var model = new JournalModel();
            // The company holds & and < to show that escaping survives the round trip, and the
            // empty summary comes back as an empty string, not as a missing key.
            model.Record.Add(new Dictionary<string, string> { { "uid", "1" }, { "company", "A&B <商店>" }, { "amount", "500" } });
            model.Record.Add(new Dictionary<string, string> { { "uid", "2" }, { "summary", "" } });

            var read = new JournalModel();
            read.Load(model.getXML());

            Assert.Equal(model.Record, read.Record);
            // Loading an empty string leaves no records from the earlier load.
            read.Load(string.Empty);
            Assert.Empty(read.Record);
        }

        [Fact]
        public void ConvertRewritesTheListedRecordsAndPaintsThem()
        {
            string path = JpegWithNote(Record("1", "d", "10", "A商店", "<summary></summary><account_debit>101</account_debit>"), Record("2", "d", "9", "X社"));
            var main = new Main(false);
            main.OpenFiles(new[] { path });
            SolLibTests.Field<ToolStripButton>(main, "toolBgChange").Checked = true;
            var converter = new ConverterEx();
            // A header row, then one rule: company A商店 becomes B商店, the summary becomes 文房具, and a
            // debit of 101 is replaced by 消耗品費.
            Assert.True(converter.LoadConvertCSV(Csv("旧,新,摘要,借方\r\nA商店,B商店,文房具,[101]=>[消耗品費]\r\n")));

            main.Convert(converter.UpdateValue);

            // Only the A商店 record matches. Its row turns white and is marked IsLoad, while the X社
            // row keeps its values and stays unmarked.
            Assert.Equal(new[] { "B商店", "X社" }, Column(main, 3));
            Assert.Equal(new[] { "文房具", "" }, Column(main, 4));
            Assert.Equal(new[] { "消耗品費", "" }, Column(main, 5));
            Assert.Equal(Color.FromArgb(255, 255, 255, 255), List(main).Items[0].BackColor);
            Assert.True(((ListItemInfo)List(main).Items[0].Tag).IsLoad);
            Assert.False(((ListItemInfo)List(main).Items[1].Tag).IsLoad);

            // The second table only renames B商店 to C商店. Afterwards row 0 takes the off-change
            // colour 164,164,164 that ConfigEx reports by default, and unchecking toolBgChange
            // takes it away.
            Assert.True(converter.LoadConvertCSV(Csv("旧,新\r\nB商店,C商店\r\n")));
            main.Convert(converter.UpdateValue);
            Assert.Equal("C商店", Column(main, 3)[0]);
            Assert.Equal(Color.FromArgb(255, 164, 164, 164), List(main).Items[0].BackColor);
            SolLibTests.Field<ToolStripButton>(main, "toolBgChange").Checked = false;
            Assert.NotEqual(Color.FromArgb(255, 164, 164, 164), List(main).Items[0].BackColor);

            new imagetext().ClearText(path);
            // Each conversion replaces the note, so clearing it leaves no older one behind.
            Assert.Equal(string.Empty, new imagetext().ReadText(path));
        }

        [Fact]
        public void BatchUpdateFillsOrReplacesByType()
        {
            string path = JpegWithNote(Record("1", "d", "10", "A01", "<summary>会議</summary><account_debit></account_debit><account_credit>現金</account_credit>"));
            var main = new Main(false);
            main.OpenFiles(new[] { path });
            var converter = new Converter();
            // Columns are company, then a type and a value each for summary, debit and credit.
            // Type 1 fills only an empty field and type 2 replaces: 会議 stays, the empty debit gets
            // 旅費交通費, and 現金 becomes 未払金.
            Assert.True(converter.LoadConvertCSV(Csv("会社,摘要種別,摘要,借方種別,借方,貸方種別,貸方\r\nA01,1,交通費,1,旅費交通費,2,未払金\r\n")));

            main.Convert(converter.UpdateValue);

            Assert.Equal("会議", Column(main, 4)[0]);
            Assert.Equal("旅費交通費", Column(main, 5)[0]);
            Assert.Equal("未払金", Column(main, 6)[0]);
        }

        [Fact]
        public void ConverterRejectsRepeatedCompaniesAndUnknownTypes()
        {
            var converter = new Converter();
            // Type 2 loads, while a company given twice and a type 3 are rejected. A rejected file
            // doesn't replace the table loaded before it, so only A01 remains.
            Assert.True(converter.LoadConvertCSV(Csv("h\r\nA01,2,x\r\n")));
            Assert.False(converter.LoadConvertCSV(Csv("h\r\nA02,1,x\r\nA02,2,y\r\n")));
            Assert.False(converter.LoadConvertCSV(Csv("h\r\nA03,3,x\r\n")));
            Assert.Equal(new[] { "A01" }, converter.convertTable.Keys);

            string path = JpegWithNote(Record("1", "d", "10", "Z99", "<summary>s</summary>"));
            // Z99 has no rule, so the record's summary is left alone.
            converter.UpdateValue(path, "1");
            Assert.Equal("s", ReadRecord(path, 0)["summary"]);
        }

        [Fact]
        public void ConverterExRulesSplitKeepFillAndReplace()
        {
            // [A]=>[B] splits into condition A and value B, a plain value has no condition, and
            // [X]=>[X] leaves an empty condition.
            var rule = new ConverterExValue { NewSummary = "[A]=>[B]", NewAccount_Debit = "現金", NewAccount_Credit = "[X]=>[X]" };
            Assert.Equal(new[] { "A", "B" }, new[] { rule.IfNewSummary, rule.ValueNewSummary });
            Assert.Equal(new[] { "", "現金" }, new[] { rule.IfNewAccountDebit, rule.ValueNewAccountDebit });
            Assert.Equal("", rule.IfNewAccountCredit);

            string path = JpegWithNote(
                Record("1", "d", "1", "K", "<summary>A</summary><account_debit>◎</account_debit><account_credit>預金</account_credit><ctax>10%</ctax>"),
                Record("1", "d", "2", "K", "<summary>A</summary>"),
                Record("2", "d", "3", "K", "<summary>C</summary>"));
            var converter = new ConverterEx();
            // The rows are: K becomes L with summary [A]=>[B], debit 現金, 8% and 未払金; L becomes M;
            // a [*] row for [C]=>[D]; and a row with no old company. That last row isn't stored,
            // so three rules remain.
            Assert.True(converter.LoadConvertCSV(Csv("h\r\nK,L,[A]=>[B],現金,,,8%,未払金\r\nL,M\r\n[*],,[C]=>[D]\r\n,N,x\r\n")));
            Assert.Equal(3, converter.convertTable.Count);
            converter.UpdateValue(path, "1");

            // The first uid-1 record goes K to L to M, summary A to B and debit ◎ to 現金, while its
            // credit 預金 and ctax 10% keep their values; the second uid-1 record and the uid-2
            // record both keep company K.
            var first = ReadRecord(path, 0);
            Assert.Equal("M", first["company"]);
            Assert.Equal("B", first["summary"]);
            Assert.Equal("現金", first["account_debit"]);
            Assert.Equal("預金", first["account_credit"]);
            Assert.Equal("10%", first["ctax"]);
            Assert.Equal("K", ReadRecord(path, 1)["company"]);
            Assert.Equal("K", ReadRecord(path, 2)["company"]);
            // A file that doesn't exist loads as false.
            Assert.False(new ConverterEx().LoadConvertCSV(Path.Combine(Path.GetTempPath(), "missing.csv")));
        }

        [Fact]
        public void InputCheckGroupsRecordsEnteredTwice()
        {
            string a = JpegWithNote(Record("1", "2026/12/01", "10", "A商店"), Record("2", "2026/12/02", "9", "B社"));
            string b = JpegWithNote(Record("1", "2026/12/01", "10", "A商店"), Record("2", "", "", ""));
            string c = JpegWithNote(Record("1", "", "", ""));
            var main = new Main(false);
            main.OpenFiles(new[] { a, b, c });

            // Record 1 of a and b match in uid, date, amount and company, so they form the single
            // group. Records with empty fields, such as b's second and c's first, don't group with
            // each other.
            var duplicates = main.GetDuplicates();

            Assert.Single(duplicates);
            Assert.Equal(new[] { a, b }, duplicates[0].FileName);
        }

        [Fact]
        public void PluginsInThePluginsFolderConvertTheNotes()
        {
            // The test assembly is copied into the plugins folder beside the running binary before
            // Main is built, so UpperSummaryPlugin shows up as a menu item.
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins");
            Directory.CreateDirectory(folder);
            File.Copy(typeof(UpperSummaryPlugin).Assembly.Location, Path.Combine(folder, "UpperSummary.dll"), true);
            string path = JpegWithNote(Record("1", "d", "10", "A", "<summary>taxi</summary>"));
            try
            {
                var main = new Main(false);
                main.OpenFiles(new[] { path });
                var item = SolLibTests.Field<ToolStripDropDownButton>(main, "toolPlugins").DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "UpperSummary");

                // One click converts the listed record and rewrites the note in the file.
                item.PerformClick();

                Assert.Equal("TAXI", Column(main, 4)[0]);
                Assert.Equal("TAXI", ReadRecord(path, 0)["summary"]);
            }
            finally
            {
                // The folder is removed so that Main instances in later tests load no plug-in.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ConfigExDefaultsAndBooleans()
        {
            // A new application name on every run starts from no stored settings.
            var config = new ConfigEx("JpgViewerTest" + Guid.NewGuid().ToString("N"));
            Assert.False(config.getBool(Const.SETTINGS_CSV_BG_CHANGE));
            // Unset, the background switch is false and the off-change colour is 164,164,164.
            // Setting G to 20 changes only that part, and false is stored as 0.
            Assert.Equal(Color.FromArgb(255, 164, 164, 164), config.getColor(Const.SETTINGS_CSV_OFF_CHANGE_BGCOLOR_R, Const.SETTINGS_CSV_OFF_CHANGE_BGCOLOR_G, Const.SETTINGS_CSV_OFF_CHANGE_BGCOLOR_B));
            config.SetValue(Const.SETTINGS_CSV_BG_CHANGE, true);
            config.SetValue(Const.SETTINGS_CSV_OFF_CHANGE_BGCOLOR_G, "20");
            Assert.True(config.getBool(Const.SETTINGS_CSV_BG_CHANGE));
            Assert.Equal(Color.FromArgb(255, 164, 20, 164), config.getColor(Const.SETTINGS_CSV_OFF_CHANGE_BGCOLOR_R, Const.SETTINGS_CSV_OFF_CHANGE_BGCOLOR_G, Const.SETTINGS_CSV_OFF_CHANGE_BGCOLOR_B));
            config.SetValue(Const.SETTINGS_CSV_BG_CHANGE, false);
            Assert.Equal("0", config.getValue(Const.SETTINGS_CSV_BG_CHANGE));
        }

        [Fact]
        public void UpdateCheckFindsOnlyANewerVersion()
        {
            string version = "44";
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:18081/");
            listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var context = listener.GetContext();
                        // /update.xml answers with the version currently held in version plus a
                        // file hash; any other path answers with the setup body.
                        byte[] body = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath == "/update.xml" ? "<update><version>" + version + "</version><file>abc</file></update>" : "setup");
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            var update = new UpdateController();

            // Version 44 counts as newer, so UpdateCheck returns true, takes the hash from the
            // file element, and saves the setup body to sprai/setup.exe under the temporary path.
            Assert.True(update.UpdateCheck());
            Assert.Equal("abc", update.FileHash);
            Assert.Equal("setup", File.ReadAllText(Path.Combine(Path.GetTempPath(), "sprai", "setup.exe")));
            // At 43 there's no update, and with the listener closed the check returns false
            // instead of throwing.
            version = "43";
            Assert.False(update.UpdateCheck());
            listener.Close();
            Assert.False(update.UpdateCheck());
        }
    }
}
