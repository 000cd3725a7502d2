/*
 * Holds two kinds of per-company correction rules and applies the CSV-loaded kind to journal
 * records. ConverterExValue keeps a rule written as "[if]=>[then]" per field and splits it into a
 * condition and a new value. Converter.LoadConvertCSV fills convertTable with one ConverterValue
 * per company key. UpdateValue then uses that table to rewrite the summary, debit and credit of
 * the records whose uid matches. LoadConvertCSV must succeed before UpdateValue can change
 * anything, because an empty table makes every lookup miss.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace JpgViewer
{
    #region ConverterEx

    /// <summary>
    /// A rule for one company; each New* setter fills the matching If* (condition) and Value*
    /// (replacement) pair from the raw text.
    /// </summary>
    public class ConverterExValue
    {
        /// <summary>
        /// The company this rule is keyed on; the literal "[*]" is shown as a display label by
        /// KeyCompanyViewValue.
        /// </summary>
        public string KeyCompany = string.Empty;

        public string NewCompany = string.Empty;

        private string _NewSummary = string.Empty;
        private string _NewAccountDebit = string.Empty;

        private string _NewSubAccountDebit = string.Empty;
        private string _NewDepartmentDebit = string.Empty;
        private string _NewCTaxDebit = string.Empty;
        private string _NewAccountCredit = string.Empty;
        private string _NewSubAccountCredit = string.Empty;
        private string _NewDepartmentCredit = string.Empty;
        private string _NewCTaxCredit = string.Empty;



        /// <summary>
        /// Condition part of each rule; empty means the rule is unconditional. These are public, so
        /// assigning them directly bypasses the setters and leaves the raw text unchanged.
        /// </summary>
        public string IfNewSummary = string.Empty;
        public string IfNewAccountDebit = string.Empty;

        public string IfNewSubAccountDebit = string.Empty;
        public string IfNewDepartmentDebit = string.Empty;
        public string IfNewCTaxDebit = string.Empty;
        public string IfNewAccountCredit = string.Empty;
        public string IfNewSubAccountCredit = string.Empty;
        public string IfNewDepartmentCredit = string.Empty;
        public string IfNewCTaxCredit = string.Empty;

        /// <summary>
        /// Replacement part of each rule, or the whole raw text when it does not have the
        /// "[x]=&gt;[y]" form.
        /// </summary>
        public string ValueNewSummary = string.Empty;
        public string ValueNewAccountDebit = string.Empty;
        public string ValueNewSubAccountDebit = string.Empty;
        public string ValueNewDepartmentDebit = string.Empty;
        public string ValueNewCTaxDebit = string.Empty;
        public string ValueNewAccountCredit = string.Empty;
        public string ValueNewSubAccountCredit = string.Empty;
        public string ValueNewDepartmentCredit = string.Empty;
        public string ValueNewCTaxCredit = string.Empty;

        #region プロパティ 
        /// <summary>
        /// {FromValue}=&gt;{ToValue} の形で入力すること。
        /// </summary>
        public string NewSummary
        {
            get { return _NewSummary; }
            // The value must not be null, since Regex.Replace throws ArgumentNullException on null
            // input.
            set
            {
                _NewSummary = value;
                // Both replacements run the same anchored pattern; if it does not match, Replace
                // returns the input unchanged. Example: "[A]=>[B]" gives If "A" and Value "B";
                // "Cash" gives "Cash" for both. The groups are greedy, so "[a]=>[b]=>[c]" gives If
                // "a]=>[b" and Value "c".
                this.IfNewSummary = Regex.Replace(value, @"^\[(.+)\]=>\[(.+)\]$", "$1");
                this.ValueNewSummary = Regex.Replace(value, @"^\[(.+)\]=>\[(.+)\]$", "$2");

                // Equal parts mean either no match or "[X]=>[X]"; in both cases the rule becomes
                // an unconditional replacement by clearing the condition.
                if(this.IfNewSummary == this.ValueNewSummary)
                {
                    this.IfNewSummary = string.Empty;
                }
            }
        }

        /// <summary>
        /// 新しい借方科目名を入力してください。
        /// </summary>
        public string NewAccount_Debit
        {
            get { return _NewAccountDebit; }
            // Same parsing as NewSummary: "[if]=>[then]" is split into IfNewAccountDebit and
            // ValueNewAccountDebit, and the condition is cleared when both parts are equal.
            set
            {
                _NewAccountDebit = value;
                this.IfNewAccountDebit = Regex.Replace(value, @"^\[(.+)\]=>\[(.+)\]$", "$1");
                this.ValueNewAccountDebit = Regex.Replace(value, @"^\[(.+)\]=>\[(.+)\]$", "$2");
                if (this.IfNewAccountDebit == this.ValueNewAccountDebit)
                {
                    this.IfNewAccountDebit = string.Empty;
                }
            }
        }

        /// <summary>
        /// 新しい借方補助科目名を入力してください。
        /// </summary>
        public string NewSubAccountDebit
        {
            get { return _NewSubAccountDebit; }
            set
            {
                _NewSubAccountDebit = value;
                this.IfNewSubAccountDebit = Regex.Replace(value, @"^\[(.+)\]=>\[(.+)\]$", "$1");
                this.ValueNewSubAccountDebit = Regex.Replace(value, @"^\[(.+)\]=>\[(.+)\]$", "$2");
                if (this.IfNewSubAccountDebit == this.ValueNewSubAccountDebit)
                {
                    this.IfNewSubAccountDebit = string.Empty;
                }
            }
        }

        /// <summary>
        /// 新しい借方部門名を入力してください。
        /// </summary>
        public string NewDepartmentDebit
        {
            get { return _NewDepartmentDebit; }
            set
            {
                _NewDepartmentDebit = value;
                this.IfNewDepartmentDebit = Regex.Replace(value, @"^\[(.+)\]=>\[(.+)\]$", "$1");
                this.ValueNewDepartmentDebit = Regex.Replace(value, @"^\[(.+)\]=>\[(.+)\]$", "$2");
                if (this.IfNewDepartmentDebit == this.ValueNewDepartmentDebit)
                {
                    this.IfNewDepartmentDebit = string.Empty;
                }
            }
        }

        /// <summary>
        /// 新しい借方税区分名を入力してください。
        /// </summary>
        public string NewCTaxDebit
        {
            get { return _NewCTaxDebit; }
            set
            {
                _NewCTaxDebit = value;
                this.IfNewCTaxDebit = Regex.Replace(value, @"^\[(.+)\]=>\[(.+)\]$", "$1");
                this.ValueNewCTaxDebit = Regex.Replace(value, @"^\[(.+)\]=>\[(.+)\]$", "$2");
                if (this.IfNewCTaxDebit == this.ValueNewCTaxDebit)
                {
                    this.IfNewCTaxDebit = string.Empty;
                }
            }
        }

        /// <summary>
        /// 新しい貸方科目名を入力してください。
        /// </summary>
        public string NewAccount_Credit
        {
            get { return _NewAccountCredit; }
            set
            {
                // The credit-side setters repeat the debit-side parsing; a change to the pattern
                // has to be made in all nine setters to keep them consistent.
                _NewAccountCredit = value;
                this.IfNewAccountCredit = Regex.Replace(value, @"^\[(.+)\]=>\[(.+)\]$", "$1");
                this.ValueNewAccountCredit = Regex.Replace(value, @"^\[(.+)\]=>\[(.+)\]$", "$2");
                if (this.IfNewAccountCredit == this.ValueNewAccountCredit)
                {
                    this.IfNewAccountCredit = string.Empty;
                }
            }
        }

        /// <summary>
        /// 新しい貸方補助科目名を入力してください。
        /// </summary>
        public string NewSubAccountCredit
        {
            get { return _NewSubAccountCredit; }
            set
            {
                _NewSubAccountCredit = value;
                this.IfNewSubAccountCredit = Regex.Replace(value, @"^\[(.+)\]=>\[(.+)\]$", "$1");
                this.ValueNewSubAccountCredit = Regex.Replace(value, @"^\[(.+)\]=>\[(.+)\]$", "$2");
                if (this.IfNewSubAccountCredit == this.ValueNewSubAccountCredit)
                {
                    this.IfNewSubAccountCredit = string.Empty;
                }
            }
        }

        /// <summary>
        /// 新しい貸方部門名を入力してください。
        /// </summary>
        public string NewDepartmentCredit
        {
            get { return _NewDepartmentCredit; }
            set
            {
                _NewDepartmentCredit = value;
                this.IfNewDepartmentCredit = Regex.Replace(value, @"^\[(.+)\]=>\[(.+)\]$", "$1");
                this.ValueNewDepartmentCredit = Regex.Replace(value, @"^\[(.+)\]=>\[(.+)\]$", "$2");
                if (this.IfNewDepartmentCredit == this.ValueNewDepartmentCredit)
                {
                    this.IfNewDepartmentCredit = string.Empty;
                }
            }
        }

        /// <summary>
        /// 新しい貸方税区分名を入力してください。
        /// </summary>
        public string NewCTaxCredit
        {
            get { return _NewCTaxCredit; }
            set
            {
                _NewCTaxCredit = value;
                this.IfNewCTaxCredit = Regex.Replace(value, @"^\[(.+)\]=>\[(.+)\]$", "$1");
                this.ValueNewCTaxCredit = Regex.Replace(value, @"^\[(.+)\]=>\[(.+)\]$", "$2");
                if (this.IfNewCTaxCredit == this.ValueNewCTaxCredit)
                {
                    this.IfNewCTaxCredit = string.Empty;
                }
            }
        }

        /// <summary>
        /// 表示用
        /// </summary>
        public string KeyCompanyViewValue
        {
            // Only the exact string "[*]" is replaced for display; any other key is shown as it
            // is.
            get { return (this.KeyCompany == "[*]" ? "[すべて]" : this.KeyCompany); }
        }

        /// <summary>
        /// Shows the replacement alone when there is no condition, otherwise a Japanese "if
        /// {condition}, {value}" sentence built from both parts. The eight properties below follow
        /// the same rule for their fields.
        /// </summary>
        public string ViewValueNewSummaryView { get { return (string.IsNullOrEmpty(this.IfNewSummary) ? this.ValueNewSummary : string.Format(@"「{0}」の場合、「{1}」", this.IfNewSummary, this.ValueNewSummary)); } }
        public string ViewValueNewAccount_Debit { get { return (string.IsNullOrEmpty(this.IfNewAccountDebit) ? this.ValueNewAccountDebit : string.Format(@"「{0}」の場合、「{1}」", this.IfNewAccountDebit, this.ValueNewAccountDebit)); } }
        public string ViewValueNewSubAccountDebit { get { return (string.IsNullOrEmpty(this.IfNewSubAccountDebit) ? this.ValueNewSubAccountDebit : string.Format(@"「{0}」の場合、「{1}」", this.IfNewSubAccountDebit, this.ValueNewSubAccountDebit)); } }
        public string ViewValueNewDepartmentDebit { get { return (string.IsNullOrEmpty(this.IfNewDepartmentDebit) ? this.ValueNewDepartmentDebit : string.Format(@"「{0}」の場合、「{1}」", this.IfNewDepartmentDebit, this.ValueNewDepartmentDebit)); } }
        public string ViewValueNewCTaxDebit { get { return (string.IsNullOrEmpty(this.IfNewCTaxDebit) ? this.ValueNewCTaxDebit : string.Format(@"「{0}」の場合、「{1}」", this.IfNewCTaxDebit, this.ValueNewCTaxDebit)); } }
        public string ViewValueNewAccount_Credit { get { return (string.IsNullOrEmpty(this.IfNewAccountCredit) ? this.ValueNewAccountCredit : string.Format(@"「{0}」の場合、「{1}」", this.IfNewAccountCredit, this.ValueNewAccountCredit)); } }
        public string ViewValueNewSubAccountCredit { get { return (string.IsNullOrEmpty(this.IfNewSubAccountCredit) ? this.ValueNewSubAccountCredit : string.Format(@"「{0}」の場合、「{1}」", this.IfNewSubAccountCredit, this.ValueNewSubAccountCredit)); } }
        public string ViewValueNewDepartmentCredit { get { return (string.IsNullOrEmpty(this.IfNewDepartmentCredit) ? this.ValueNewDepartmentCredit : string.Format(@"「{0}」の場合、「{1}」", this.IfNewDepartmentCredit, this.ValueNewDepartmentCredit)); } }
        public string ViewValueNewCTaxCredit { get { return (string.IsNullOrEmpty(this.IfNewCTaxCredit) ? this.ValueNewCTaxCredit : string.Format(@"「{0}」の場合、「{1}」", this.IfNewCTaxCredit, this.ValueNewCTaxCredit)); } }
        #endregion

        #region 判定
        /// <summary>
        /// True only when NewCompany and every raw rule text are null or empty; KeyCompany is not
        /// checked.
        /// </summary>
        public bool AllBlank
        {
            get
            {
                return string.IsNullOrEmpty(this.NewCompany)
                    && string.IsNullOrEmpty(this._NewSummary)
                    && string.IsNullOrEmpty(this._NewAccountDebit)
                    && string.IsNullOrEmpty(this._NewSubAccountDebit)
                    && string.IsNullOrEmpty(this._NewDepartmentDebit)
                    && string.IsNullOrEmpty(this._NewCTaxDebit)
                    && string.IsNullOrEmpty(this._NewAccountCredit)
                    && string.IsNullOrEmpty(this._NewSubAccountCredit)
                    && string.IsNullOrEmpty(this._NewDepartmentCredit)
                    && string.IsNullOrEmpty(this._NewCTaxCredit);

            }
        }

        /// <summary>
        /// Ignores NewCompany entirely, so it is also true when NewCompany is empty as well as
        /// every field rule.
        /// </summary>
        public bool IsNewCompanyOnly
        {
            get
            {
                return string.IsNullOrEmpty(this._NewSummary)
                    && string.IsNullOrEmpty(this._NewAccountDebit)
                    && string.IsNullOrEmpty(this._NewSubAccountDebit)
                    && string.IsNullOrEmpty(this._NewDepartmentDebit)
                    && string.IsNullOrEmpty(this._NewCTaxDebit)
                    && string.IsNullOrEmpty(this._NewAccountCredit)
                    && string.IsNullOrEmpty(this._NewSubAccountCredit)
                    && string.IsNullOrEmpty(this._NewDepartmentCredit)
                    && string.IsNullOrEmpty(this._NewCTaxCredit);

            }
        }


        public int Hash { get { return string.Format("{0}/{1}/{2}/{3}/{4}/{5}/{6}/{7}/{8}/{9}/{10}", this.KeyCompany, this.NewCompany, this._NewSummary, this._NewAccountDebit, this._NewSubAccountDebit, this._NewDepartmentDebit, this._NewCTaxDebit, this._NewAccountCredit, this._NewSubAccountCredit, this._NewDepartmentCredit, this._NewCTaxCredit).GetHashCode(); } }
        #endregion
    }
    #endregion

    #region Converter

    /// <summary>
    /// Loads fill rules from CSV into convertTable and applies them to the records of one image
    /// file.
    /// </summary>
    public class Converter
    {
        //マッピング定義
        private const int COL_COMPANY = 0;
        /// <summary>
        /// Column positions in each CSV row: 0 is the company key, and each field then has an
        /// update-type column followed by a value column.
        /// </summary>
        private const int COL_UT_SUMMARY = 1;
        private const int COL_SUMMARY = 2;
        private const int COL_UT_ACCOUNT_DEBIT = 3;
        private const int COL_ACCOUNT_DEBIT = 4;
        private const int COL_UT_ACCOUNT_CREDIT = 5;
        private const int COL_ACCOUNT_CREDIT = 6;

        //Loadメソッド
        public bool LoadConvertCSV(string FilePath)
        {
            // Rows are collected into a new table, so a load that returns false or throws leaves
            // the current convertTable untouched.
            Dictionary<string, ConverterValue> newTable = new Dictionary<string, ConverterValue>();

            // The file is read as Shift_JIS and split on commas; exceptions from opening or
            // parsing the file are not caught here.
            using (Microsoft.VisualBasic.FileIO.TextFieldParser parser = new Microsoft.VisualBasic.FileIO.TextFieldParser(FilePath, System.Text.Encoding.GetEncoding("Shift_JIS")))
            {
                parser.Delimiters = new string[] { "," };
                // The first row is read and discarded as a header; a file with only a header
                // produces an empty table and returns true.
                string[] fields = parser.ReadFields();
                while (!parser.EndOfData)
                {
                    fields = parser.ReadFields();
                    ConverterValue value = new ConverterValue();

                    //部門コード（キー）
                    string KeyCompany = getValue(fields, COL_COMPANY);

                    // A repeated company key rejects the whole file. Example: two rows keyed "A01"
                    // return false, and the previous table stays in use.
                    if (newTable.ContainsKey(KeyCompany))
                    {
                        return false;
                    }
                    else
                    {
                        value.Company = KeyCompany;

                        //摘要の更新タイプ
                        value.utSummary = getType(fields, COL_UT_SUMMARY);

                        //摘要
                        value.Summary = getValue(fields, COL_SUMMARY);

                        //借方取引先の更新タイプ
                        value.utAccount_Debit = getType(fields, COL_UT_ACCOUNT_DEBIT);

                        //借方
                        value.Account_Debit = getValue(fields, COL_ACCOUNT_DEBIT);

                        //貸方取引先の更新タイプ
                        value.utAccount_Credit = getType(fields, COL_UT_ACCOUNT_CREDIT);

                        //貸方
                        value.Account_Credit = getValue(fields, COL_ACCOUNT_CREDIT);

                        // IsError is set when any update-type column held something other than
                        // empty, "0", "1" or "2". Example: "3" in column 1 rejects the file.
                        if (value.IsError)
                        {
                            return false;
                        }
                        else
                        {
                            newTable.Add(KeyCompany, value);
                        }
                    }
                }
            }
            // The new table replaces the old one only after every row has passed.
            convertTable = newTable;
            return true;
        }

        //UpdateValueメソッド
        public void UpdateValue(string FilePath, string DataID)
        {
            // The file is opened for reading and writing in one stream; the journal text is read
            // from it and written back through the same stream.
            using (var fs = new FileStream(FilePath, FileMode.Open, FileAccess.ReadWrite))
            {
                ImageTextLib.imagetext imageText = new ImageTextLib.imagetext();

                OCRJsonLib.JournalModel journalModel = new OCRJsonLib.JournalModel();
                journalModel.Load(imageText.ReadText(fs));

                // A file with no records returns before AddText, so it is left unwritten.
                if (journalModel.Record.Count == 0)
                {
                    return;
                }

                //それぞれのデータの修正処理
                foreach (var record in journalModel.Record)
                {
                    // Every record whose uid equals DataID is corrected, not only the first.
                    // Records without a uid are skipped.
                    if (record.ContainsKey("uid") && record["uid"] == DataID)
                    {
                        // A matching record without a company, or with a company not in the table,
                        // ends the method before AddText. Changes already made in memory to
                        // earlier matching records are then not written.
                        if (!record.ContainsKey("company"))
                        {
                            return;
                        }

                        string key = record["company"];

                        // The lookup is an exact match on the company string, using the
                        // dictionary's default comparer.
                        if (!convertTable.ContainsKey(key))
                        {
                            return;
                        }

                        //摘要の修正処理
                        record["summary"] = UpdateValueCheck(record.ContainsKey("summary") ? record["summary"] : string.Empty, convertTable[key].Summary, convertTable[key].utSummary);

                        //借方取引先の修正処理
                        record["account_debit"] = UpdateValueCheck(record.ContainsKey("account_debit") ? record["account_debit"] : string.Empty, convertTable[key].Account_Debit, convertTable[key].utAccount_Debit);

                        //貸方取引先の修正処理
                        record["account_credit"] = UpdateValueCheck(record.ContainsKey("account_credit") ? record["account_credit"] : string.Empty, convertTable[key].Account_Credit, convertTable[key].utAccount_Credit);

                    }
                }

                // Reached only after the loop finishes without an early return. It replaces the
                // note with the whole model, corrected records included, through the stream.
                imageText.ClearText(fs);
                imageText.AddText(fs, journalModel.getXML());
            }
        }

        //更新値選択メソッド
        private string UpdateValueCheck(string Original, string Update, UPDATE_TYPE UpdateType)
        {

            // A null current value is treated as empty, so it counts as blank for BLANK_UPDATE and
            // is returned as "" otherwise.
            if (Original == null) { Original = string.Empty; };

            switch (UpdateType)
            {
                case UPDATE_TYPE.NO_UPDATE:
                    return Original;

                // Overwrites even when Update is empty, which blanks the field.
                case UPDATE_TYPE.ALL_UPDATE:
                    return Update;
                // Fills only a blank field. Example: Original "" and Update "Cash" give "Cash";
                // Original "Bank" stays "Bank".
                case UPDATE_TYPE.BLANK_UPDATE:
                    if (!string.IsNullOrEmpty(Original))
                    {
                        return Original;
                    } else
                    {
                        return Update;
                    }
                // ERR and any other type leave the value as it was.
                default:

                    return Original;

            }
        }

        //提供ファイル補助メソッド
        private string getValue(string[] s, int index)
        {
            // A short row gives an empty string instead of throwing: the IndexOutOfRangeException,
            // or the exception for a null array, is caught.
            try
            {
                return s[index];
            }
            catch
            {
                return String.Empty;
            }

        }
        /// <summary>
        /// Maps the update-type column text to a type. Example: "" or "0" give NO_UPDATE, "1" gives
        /// BLANK_UPDATE and "2" gives ALL_UPDATE.
        /// </summary>
        private UPDATE_TYPE getType(string[] s, int index)
        {
            try
            {
                switch (s[index].ToString())
                {
                    case "":
                    case "0":
                        return UPDATE_TYPE.NO_UPDATE;
                    case "1":
                        return UPDATE_TYPE.BLANK_UPDATE;
                    case "2":
                        return UPDATE_TYPE.ALL_UPDATE;
                    // Anything else, including " 1" with a space, gives ERR, and that makes
                    // LoadConvertCSV reject the file.
                    default:
                        return UPDATE_TYPE.ERR;
                }
            }
            catch
            {
                // A missing column, or a null entry whose ToString call throws, counts as
                // NO_UPDATE, not as an error.
                return UPDATE_TYPE.NO_UPDATE;
            }
        }


        //それぞれの値を入れるDictionary変数
        public Dictionary<string, ConverterValue> convertTable = new Dictionary<string, ConverterValue>();
    }

    /// <summary>
    /// 変換用
    /// </summary>
    public class ConverterValue
    {
        /// <summary>
        /// One CSV row: the company key and the fill values for the summary, debit and credit.
        /// </summary>
        public string Company = String.Empty;
        public string Summary = String.Empty;
        public string Account_Debit = string.Empty;
        public string Account_Credit = string.Empty;

        /// <summary>
        /// エラーを含んでいる場合のステータス
        /// </summary>
        public bool IsError;

        /// <summary>
        /// The update types for the three fields; each setter also keeps IsError up to date.
        /// </summary>
        private UPDATE_TYPE _utSummary;
        private UPDATE_TYPE _utAccount_Debit;
        private UPDATE_TYPE _utAccount_Credit;

        public UPDATE_TYPE utSummary
        {
            get
            {
                return _utSummary;
            }

            set
            {
                _utSummary = value;
                // IsError is cumulative: once any setter stores ERR it stays true, even if a valid
                // type is assigned later.
                this.IsError = this.IsError || (this._utSummary == UPDATE_TYPE.ERR);
            }
        }
        public UPDATE_TYPE utAccount_Debit
        {
            get
            {
                return _utAccount_Debit;
            }

            set
            {
                _utAccount_Debit = value;
                this.IsError = this.IsError || (this._utAccount_Debit == UPDATE_TYPE.ERR);
            }
        }
        public UPDATE_TYPE utAccount_Credit
        {
            get
            {
                return _utAccount_Credit;
            }

            set
            {
                _utAccount_Credit = value;
                this.IsError = this.IsError || (this._utAccount_Credit == UPDATE_TYPE.ERR);
            }
        }

    }
    #endregion
}
