using System;
using System.Configuration;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Xml;

namespace JpgViewer {
    class UpdateController {
        public bool IsUpdate = false;
        private string _FileHash = string.Empty;
        public string FileHash { get { return _FileHash; } }

        public bool UpdateCheck() {
            IsUpdate = false;
            _FileHash = string.Empty;

            // 更新確認
            if (!VersionCheck()) {
                return false;
            }

            // 更新ファイルダウンロード
            return IsUpdate = SetupDownload();
        }

        /// <summary>
        /// バージョン情報取得比較
        /// </summary>
        /// <returns>True:更新あり</returns>
        private bool VersionCheck() {
            // バージョン確認
            try {
                XmlDocument xmlDoc = new XmlDocument();
                using (System.IO.StreamReader sr = new System.IO.StreamReader(WebRequest.Create(string.Format("{0}update.xml", ConfigurationManager.AppSettings["update"])).GetResponse().GetResponseStream())) {
                    xmlDoc.LoadXml(sr.ReadToEnd());
                }

                int iVersion = int.Parse(xmlDoc.SelectSingleNode("//version").InnerText);
                _FileHash = xmlDoc.SelectSingleNode("//file").InnerText;

#if DEBUG
                Debug.WriteLine("Update Ver:{0}", iVersion);
                Debug.WriteLine(string.Format("MD5:{0}", _FileHash));
#endif
                if (iVersion > Const.VERSION && !string.IsNullOrEmpty(_FileHash)) {
                    return true;
                }
                return false;


            } catch {
                return false;
            }

        }

        /// <summary>
        /// インストーラ取得
        /// </summary>
        /// <returns>正常/異常</returns>
        private bool SetupDownload() {
            try {
                // 作業フォルダ作成
                string workPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sprai");
                if (System.IO.Directory.Exists(workPath)) {
                    // あったら消す。
                    System.IO.Directory.Delete(workPath, true);
                }
                // 作成
                System.IO.Directory.CreateDirectory(workPath);

                // インストーラ取得
                string FileUrl = string.Format("{0}setup.exe", ConfigurationManager.AppSettings["update"]);
                string filePathName = System.IO.Path.Combine(workPath, "setup.exe");

                System.Net.WebRequest objRequest = System.Net.HttpWebRequest.Create(FileUrl);
                WebResponse objResponse = objRequest.GetResponse();

                using (System.IO.Stream objStream = objResponse.GetResponseStream())
                using (System.IO.FileStream objFileStream = new System.IO.FileStream(filePathName, System.IO.FileMode.Create, System.IO.FileAccess.Write)) {

                    const int bufferSize = 1024;
                    byte[] buffer = new byte[bufferSize];
                    while (true) {
                        int readSize = objStream.Read(buffer, 0, buffer.Length);
                        if (readSize == 0)
                            break;
                        objFileStream.Write(buffer, 0, readSize);
                    }
                    objFileStream.Close();
                    objStream.Close();
                }

                return true;
            } catch {
                return false;
            }

        }

        /// <summary>
        /// メンテナンスモジュール実行
        /// </summary>
        public bool UpdateExec() {
            try {
                string targetPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "SPRAIMaintenance.exe");
                string moduleFullPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sprai", "SPRAIMaintenance.exe");
                System.IO.File.Copy(targetPath, moduleFullPath);
                System.Diagnostics.Process.Start(moduleFullPath, "\"" + _FileHash.Replace("\"", string.Empty) + "\"");
                return true;
            } catch {
                return false;
            }
        }
    }
}
