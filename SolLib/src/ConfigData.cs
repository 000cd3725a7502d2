/*
 * Keeps one application's settings for the user in <AppName>.config under the user's
 * application-data folder, one "Tag=Value" line each. The file is read when the instance is made
 * and written again on every SetValue, so a value set is there after the program restarts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SolLib
{
    /// <summary>
    /// アプリケーション設定管理クラス
    /// </summary>
    public class ConfigData
    {
        /// <summary>設定ファイルのパス</summary>
        private string _FilePath;
        /// <summary>設定値</summary>
        private Dictionary<string, string> _Values = new Dictionary<string, string>();

        public ConfigData(string AppName)
        {
            _FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppName + ".config");
            if (File.Exists(_FilePath))
            {
                foreach (string line in File.ReadAllLines(_FilePath))
                {
                    int index = line.IndexOf('=');
                    if (index > 0)
                    {
                        _Values[line.Substring(0, index)] = line.Substring(index + 1);
                    }
                }
            }
        }

        /// <summary>
        /// 設定値を取得する（未設定時は空文字）
        /// </summary>
        public string getValue(string Tag)
        {
            return getValue(Tag, string.Empty);
        }

        /// <summary>
        /// 設定値を取得する（未設定時はDefValue）
        /// </summary>
        public string getValue(string Tag, string DefValue)
        {
            string value;
            return _Values.TryGetValue(Tag, out value) ? value : DefValue;
        }

        /// <summary>
        /// 設定値を保存する
        /// </summary>
        public void SetValue(string Tag, string Value)
        {
            _Values[Tag] = Value;
            Directory.CreateDirectory(Path.GetDirectoryName(_FilePath));
            File.WriteAllLines(_FilePath, _Values.Select(v => v.Key + "=" + v.Value));
        }
    }
}
