/*
 * The AI-post user signed in to the control panel. It signs in through the analysis service and
 * reads and writes this computer's AI-post settings through LocalSettings.
 */
using AIPostLib;
using System.Collections.Generic;
using System.IO;

namespace AIPostCP
{
	public class User
	{
		private LocalSettings _Settings = new LocalSettings(false);

		/// <summary>
		/// ユーザID（未ログイン時は空）
		/// </summary>
		public string UserID { get; private set; } = string.Empty;

		/// <summary>
		/// パスワード（未ログイン時は空）
		/// </summary>
		public string Password { get; private set; } = string.Empty;

		/// <summary>
		/// ユーザIDとパスワードでログインする
		/// </summary>
		/// <returns>true: 成功</returns>
		public bool Login(string UserID, string Password)
		{
			int LimitCount;
			string MailAddress1, MailAddress2, MailAddress3;
			List<string> License;
			if(new AIPostWebServiceManage().LoginForPass(UserID, Password, _Settings.GetWinProductId, _Settings.GetPcName, out LimitCount, out MailAddress1, out MailAddress2, out MailAddress3, out License) != 1)
			{
				return false;
			}
			this.UserID = UserID;
			this.Password = Password;
			return true;
		}

		/// <summary>
		/// ログアウト
		/// </summary>
		public void Logout()
		{
			UserID = string.Empty;
			Password = string.Empty;
		}

		public bool IsAIService { get { return _Settings.IsAIService(); } }

		public string AIPostFolder { get { return _Settings.GetAIFolder(); } }

		public string WindowsID { get { return _Settings.WindowsID; } }

		public string WindowsPassword { get { return _Settings.WindowsPassword; } }

		/// <summary>
		/// このコンピューターのAIポスト設定をこのユーザで保存する。利用する場合、フォルダに接続できない、または使えないときは例外
		/// </summary>
		public void SetAIPost(bool IsAIService, string AIPostFolder, string WindowsID, string WindowsPassword)
		{
			if (IsAIService)
			{
				_Settings.ConnectServer(AIPostFolder, WindowsID, WindowsPassword);
				Directory.CreateDirectory(Path.Combine(AIPostFolder, "AIポスト"));
			}
			_Settings.SetAIPost(UserID, IsAIService, AIPostFolder, WindowsID, WindowsPassword);
		}
	}
}
