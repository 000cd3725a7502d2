/*
 * Loads a Shift_JIS CSV of company rules into convertTable, then applies them to one journal
 * record stored as text inside an image file. LoadConvertCSV must run first. UpdateValue reads the
 * embedded journal and finds the record whose uid matches. It runs each rule whose key equals that
 * record's company, or is "[*]", through the ConvertValue overloads field by field. It writes the
 * journal back into the same stream only when such a record with a company was found.
 */
using ImageTextLib;
using Microsoft.VisualBasic.FileIO;
using OCRJsonLib;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace JpgViewer
{
    public class ConverterEx
    {
        /// <summary>
        /// Column positions in the rules CSV; loading reads columns 0 to 10 in this order.
        /// </summary>
        private const int COL_OLD_COMPANY = 0;
        private const int COL_NEW_COMPANY = 1;
        private const int COL_NEW_SUMMARY = 2;
        private const int COL_NEW_ACCOUNT_DEBIT = 3;
        private const int COL_NEW_SUBACCOUNT_DEBIT = 4;
        private const int COL_NEW_DEPARTMENT_DEBIT = 5;
        private const int COL_NEW_CTAX_DEBIT = 6;
        private const int COL_NEW_ACCOUNT_CREDIT = 7;
        private const int COL_NEW_SUBACCOUNT_CREDIT = 8;
        private const int COL_NEW_DEPARTMENT_CREDIT = 9;
        private const int COL_NEW_CTAX_CREDIT = 10;

        /// <summary>
        /// Filled by LoadConvertCSV in file order, which is also the order in which UpdateValue
        /// applies the rules.
        /// </summary>
        public List<ConverterExValue> convertTable = new List<ConverterExValue>();

        public bool LoadConvertCSV(string FilePath)
        {
            // Cleared first so that a reload replaces the rules instead of appending to them.
            convertTable.Clear();
            try
            {
                using (TextFieldParser tfp = new TextFieldParser(FilePath, Encoding.GetEncoding("Shift_JIS")))
                {
                    tfp.Delimiters = new string[] { "," };
                    tfp.TrimWhiteSpace = false;
                    // The first row is read and discarded as a header.
                    string[] fields = tfp.ReadFields();
                    while (!tfp.EndOfData)
                    {
                        fields = tfp.ReadFields();
                        if (fields != null)
                        {
                            ConverterExValue converterExValue = new ConverterExValue();
                            converterExValue.KeyCompany = getValue(fields, COL_OLD_COMPANY);
                            // Rows with an empty first column are dropped, since a rule is found
                            // by an exact company match or by the key "[*]".
                            if (!string.IsNullOrEmpty(converterExValue.KeyCompany))
                            {
                                converterExValue.NewCompany = getValue(fields, COL_NEW_COMPANY);
                                converterExValue.NewSummary = getValue(fields, COL_NEW_SUMMARY);
                                converterExValue.NewAccount_Debit = getValue(fields, COL_NEW_ACCOUNT_DEBIT);
                                converterExValue.NewSubAccountDebit = getValue(fields, COL_NEW_SUBACCOUNT_DEBIT);
                                converterExValue.NewDepartmentDebit = getValue(fields, COL_NEW_DEPARTMENT_DEBIT);
                                converterExValue.NewCTaxDebit = getValue(fields, COL_NEW_CTAX_DEBIT);
                                converterExValue.NewAccount_Credit = getValue(fields, COL_NEW_ACCOUNT_CREDIT);
                                converterExValue.NewSubAccountCredit = getValue(fields, COL_NEW_SUBACCOUNT_CREDIT);
                                converterExValue.NewDepartmentCredit = getValue(fields, COL_NEW_DEPARTMENT_CREDIT);
                                converterExValue.NewCTaxCredit = getValue(fields, COL_NEW_CTAX_CREDIT);
                                if (!converterExValue.AllBlank)
                                {
                                    convertTable.Add(converterExValue);
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch
            {
                // Any exception, such as a missing file or a malformed row, gives false instead of
                // propagating.
                return false;
            }
        }

        public void UpdateValue(string FilePath, string DataID)
        {
            // Opened read-write because the updated journal is written back into this same stream
            // by AddText.
            using (FileStream fs = new FileStream(FilePath, FileMode.Open, FileAccess.ReadWrite))
            {
                bool isFound = false;
                imagetext imageText = new imagetext();
                JournalModel journalModel = new JournalModel();
                journalModel.Load(imageText.ReadText(fs));
                // An image with no journal records is left untouched.
                if (journalModel.Record.Count == 0)
                {
                    return;
                }

                foreach (Dictionary<string, string> item in journalModel.Record)
                {
                    // Only the first record with this uid is processed, because the break further
                    // down ends the scan after it.
                    if (!item.ContainsKey("uid") || item["uid"] != DataID)
                    {
                        continue;
                    }

                    string company = item.ContainsKey("company") ? item["company"] : string.Empty;
                    // A matching record with no company stops the search entirely, so nothing is
                    // written back.
                    if (string.IsNullOrEmpty(company))
                    {
                        break;
                    }

                    foreach (ConverterExValue converterExValue in convertTable)
                    {
                        if (company != converterExValue.KeyCompany && converterExValue.KeyCompany != "[*]")
                        {
                            continue;
                        }

                        // company is updated as well, so later rules are matched against the
                        // renamed company: rules A to B and then B to C turn A into C in one pass.
                        // With IsOverwrite, a non-empty NewCompany always wins; an empty one keeps
                        // the current company.
                        company = item["company"] = ConvertValue(item, "company", converterExValue.NewCompany, IsOverwrite: true);
                        // The remaining fields pass the rule's value together with its If value,
                        // which selects whether a field is filled when blank or replaced only when
                        // it holds a given value.
                        item["summary"] = ConvertValue(item, "summary", converterExValue.ValueNewSummary, converterExValue.IfNewSummary);
                        item["account_debit"] = ConvertValue(item, "account_debit", converterExValue.ValueNewAccountDebit, converterExValue.IfNewAccountDebit);
                        item["subaccount_debit"] = ConvertValue(item, "subaccount_debit", converterExValue.ValueNewSubAccountDebit, converterExValue.IfNewSubAccountDebit);
                        item["department_debit"] = ConvertValue(item, "department_debit", converterExValue.ValueNewDepartmentDebit, converterExValue.IfNewDepartmentDebit);
                        item["ctax"] = ConvertValue(item, "ctax", converterExValue.ValueNewCTaxDebit, converterExValue.IfNewCTaxDebit);
                        item["account_credit"] = ConvertValue(item, "account_credit", converterExValue.ValueNewAccountCredit, converterExValue.IfNewAccountCredit);
                        item["subaccount_credit"] = ConvertValue(item, "subaccount_credit", converterExValue.ValueNewSubAccountCredit, converterExValue.IfNewSubAccountCredit);
                        item["department_credit"] = ConvertValue(item, "department_credit", converterExValue.ValueNewDepartmentCredit, converterExValue.IfNewDepartmentCredit);
                        item["ctax_credit"] = ConvertValue(item, "ctax_credit", converterExValue.ValueNewCTaxCredit, converterExValue.IfNewCTaxCredit);
                    }

                    // Set even when no rule matched, so the journal is rewritten for any found
                    // record that has a company.
                    isFound = true;
                    break;
                }

                if (isFound)
                {
                    imageText.ClearText(fs);
                    imageText.AddText(fs, journalModel.getXML());
                }
            }
        }

        /// <summary>
        /// With IsOverwrite and a non-empty NewValue, the new value always wins. Otherwise a
        /// current value that is non-empty and not "◎" is kept, and a blank or "◎" field takes
        /// NewValue. For example, current "Taxi" with NewValue "" gives "Taxi", while current "◎"
        /// with NewValue "" gives "".
        /// </summary>
        private string ConvertValue(Dictionary<string, string> Item, string Tag, string NewValue, bool IsOverwrite = false)
        {
            string current = Item.ContainsKey(Tag) ? Item[Tag] : string.Empty;
            if (!IsOverwrite || string.IsNullOrEmpty(NewValue))
            {
                if (!string.IsNullOrEmpty(current) && current != "◎")
                {
                    return current;
                }
            }

            return NewValue;
        }

        /// <summary>
        /// An empty condition means fill only: a blank or "◎" field gets NewValue, and any other
        /// value stays. A non-empty condition replaces only that exact value: current "101" with
        /// condition "101" gives NewValue, while current "102" stays "102".
        /// </summary>
        private string ConvertValue(Dictionary<string, string> Item, string Tag, string NewValue, string NewValueIf)
        {
            string current = Item.ContainsKey(Tag) ? Item[Tag] : string.Empty;
            if (string.IsNullOrEmpty(NewValueIf))
            {
                if (!string.IsNullOrEmpty(current) && current != "◎")
                {
                    return current;
                }

                return NewValue;
            }

            if (current != NewValueIf)
            {
                return current;
            }

            return NewValue;
        }

        /// <summary>
        /// A short row reads its missing columns as empty instead of failing, so a row holding only
        /// a key and a company still loads.
        /// </summary>
        private string getValue(string[] s, int index)
        {
            try
            {
                return s[index];
            }
            catch
            {
                return string.Empty;
            }
        }
    }

}
