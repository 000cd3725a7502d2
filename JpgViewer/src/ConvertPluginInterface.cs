using System;
using System.Xml;

namespace JpgViewer {

    /// <summary>
    /// Xmlコンバートプラグイン用インターフェース
    /// </summary>
    public interface ConvertPluginInterface {
        /// <summary>
        /// プラグイン名定数
        /// </summary>
        string ConverterName { get; }

        /// <summary>
        /// コンバート
        /// </summary>
        /// <param name="Value">コンバート対象</param>
        void Convert(System.Xml.XmlDocument Value);
    }
}
