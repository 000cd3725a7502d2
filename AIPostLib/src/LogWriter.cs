using System;
using System.IO;

namespace AIPostLib
{
	/// <summary>
	/// AI解析情報のログ（設定と同じフォルダの AIPost.log に追記）
	/// </summary>
	public class LogWriter
	{
		/// <summary>
		/// ログを書き込む
		/// </summary>
		/// <param name="Title">見出し</param>
		/// <param name="Message">内容</param>
		public void WriteLog(string Title, string Message)
		{
			try
			{
				File.AppendAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AIPost.log"), string.Format("{0:yyyy/MM/dd HH:mm:ss} {1}\r\n{2}\r\n", DateTime.Now, Title, Message));
			}
			catch { }
		}
	}
}
