/*
 * The journal kept as the note of an image: one record per element under the root, one child
 * element per key, for example <journal><record><uid>1</uid><amount>500</amount></record></journal>.
 */
using System.Collections.Generic;
using System.Xml;

namespace OCRJsonLib
{
    /// <summary>
    /// 仕訳データ
    /// </summary>
    public class JournalModel
    {
        /// <summary>仕訳レコード（キーと値）</summary>
        public List<Dictionary<string, string>> Record = new List<Dictionary<string, string>>();

        /// <summary>
        /// 画像の注記テキストを読み込む（空ならレコードなし）
        /// </summary>
        public void Load(string Xml)
        {
            Record.Clear();
            if (string.IsNullOrEmpty(Xml))
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Xml);
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                var record = new Dictionary<string, string>();
                foreach (XmlNode item in node.ChildNodes)
                {
                    record[item.Name] = item.InnerText;
                }
                Record.Add(record);
            }
        }

        /// <summary>
        /// 保存用のXMLテキストを返す
        /// </summary>
        public string getXML()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("journal");
            doc.AppendChild(root);
            foreach (var record in Record)
            {
                XmlElement node = doc.CreateElement("record");
                foreach (var item in record)
                {
                    node.AppendChild(doc.CreateElement(item.Key)).InnerText = item.Value;
                }
                root.AppendChild(node);
            }
            return doc.OuterXml;
        }
    }
}
