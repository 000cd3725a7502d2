/*
 * This computer's AI-post settings: the user ID, service on or off, the AI folder, and the Windows
 * ID and password for a network folder. They are kept with SolLib.ConfigData under the name
 * AIPost, so the control panel that writes them and a running AIPostManage that reads them share
 * one file. An instance made with IsReload reads that file again on every get, so a long-running
 * service sees the control panel's changes at its next call.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using SolLib;

namespace AIPostLib
{
	/// <summary>
	/// ローカルの設定情報
	/// </summary>
	public class LocalSettings
	{
		private const string APP_NAME = "AIPost";

		/// <summary>
		/// 取得のたびに保存内容を読み直すか
		/// </summary>
		private bool _IsReload;

		private ConfigData _Config = new ConfigData(APP_NAME);

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="IsReload">取得のたびに保存内容を読み直すか</param>
		public LocalSettings(bool IsReload)
		{
			_IsReload = IsReload;
		}

		private string GetValue(string Tag)
		{
			if (_IsReload)
			{
				_Config = new ConfigData(APP_NAME);
			}
			return _Config.getValue(Tag);
		}

		/// <summary>
		/// ユーザID
		/// </summary>
		public string UserID { get { return GetValue("user_id"); } }

		/// <summary>
		/// WindowsのプロダクトID（ない場合は空）
		/// </summary>
		public string GetWinProductId
		{
			get { return Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductId", null) as string ?? string.Empty; }
		}

		/// <summary>
		/// コンピューター名
		/// </summary>
		public string GetPcName { get { return Environment.MachineName; } }

		/// <summary>
		/// ネットワークフォルダ用のWindowsログインID
		/// </summary>
		public string WindowsID { get { return GetValue("windows_id"); } }

		/// <summary>
		/// ネットワークフォルダ用のWindowsパスワード
		/// </summary>
		public string WindowsPassword { get { return GetValue("windows_password"); } }

		/// <summary>
		/// 設定変更後、サービスに再ログインさせるか
		/// </summary>
		public bool IsReset
		{
			get { return GetValue("reset") == "1"; }
			set { _Config.SetValue("reset", value ? "1" : "0"); }
		}

		/// <summary>
		/// AIポストフォルダ
		/// </summary>
		public string GetAIFolder()
		{
			return GetValue("ai_folder");
		}

		/// <summary>
		/// AIポストを利用するか
		/// </summary>
		public bool IsAIService()
		{
			return GetValue("ai_service") == "1";
		}

		/// <summary>
		/// AIポストを停止する
		/// </summary>
		public void SetAIServiceOff()
		{
			_Config.SetValue("ai_service", "0");
		}

		/// <summary>
		/// このコンピューターのAIポスト設定を保存し、サービスに再ログインさせる
		/// </summary>
		public void SetAIPost(string UserID, bool AIService, string AIFolder, string WindowsID, string WindowsPassword)
		{
			_Config.SetValue("user_id", UserID);
			_Config.SetValue("ai_service", AIService ? "1" : "0");
			_Config.SetValue("ai_folder", AIFolder);
			_Config.SetValue("windows_id", WindowsID);
			_Config.SetValue("windows_password", WindowsPassword);
			IsReset = true;
		}

		/// <summary>
		/// 保存されたAIポストフォルダに接続する（接続できない場合は例外）
		/// </summary>
		public void ConnectServer()
		{
			ConnectServer(GetAIFolder(), WindowsID, WindowsPassword);
		}

		/// <summary>
		/// AIポストフォルダに接続する。WindowsIDがあればその資格情報で共有に接続し、フォルダに届かない場合は例外
		/// </summary>
		public void ConnectServer(string AIFolder, string WindowsID, string WindowsPassword)
		{
			if (string.IsNullOrEmpty(AIFolder))
			{
				return;
			}
			if (!string.IsNullOrEmpty(WindowsID))
			{
				WNetAddConnection2A(new NETRESOURCE { dwType = RESOURCETYPE_DISK, lpRemoteName = AIFolder }, WindowsPassword, WindowsID, 0);
			}
			if (!Directory.Exists(AIFolder))
			{
				throw new DirectoryNotFoundException(AIFolder);
			}
		}

		/// <summary>
		/// 領収書フォルダ作成
		/// </summary>
		public void CreateReceiptFolder(string AIFolder)
		{
			CreateFolder(AIFolder, "領収書");
		}

		/// <summary>
		/// 通帳フォルダ作成
		/// </summary>
		public void CreatePassbookFolder(string AIFolder)
		{
			CreateFolder(AIFolder, "通帳");
		}

		/// <summary>
		/// 請求書フォルダ作成
		/// </summary>
		public void CreateInvoiceFolder(string AIFolder)
		{
			CreateFolder(AIFolder, "請求書");
		}

		private void CreateFolder(string AIFolder, string FileTypeFolder)
		{
			foreach (string Folder in new string[] { "01_依頼", "02_解析結果", "03_Original" })
			{
				Directory.CreateDirectory(Path.Combine(AIFolder, "AIポスト", FileTypeFolder, Folder));
			}
		}

		private const int RESOURCETYPE_DISK = 1;

		[StructLayout(LayoutKind.Sequential)]
		private class NETRESOURCE
		{
			public int dwScope;
			public int dwType;
			public int dwDisplayType;
			public int dwUsage;
			public string lpLocalName;
			public string lpRemoteName;
			public string lpComment;
			public string lpProvider;
		}

		[DllImport("mpr.dll")]
		private static extern int WNetAddConnection2A(NETRESOURCE lpNetResource, string lpPassword, string lpUsername, int dwFlags);
	}
}
