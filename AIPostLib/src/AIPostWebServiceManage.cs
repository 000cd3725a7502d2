/*
 * Wraps the generated SOAP client for the analysis service and turns every call into an integer
 * result code, where 1 is success and -1 means the call threw. The constructor builds the endpoint
 * from the "u" application setting and picks an HTTP or HTTPS binding from its scheme. The first
 * group of methods takes a user ID and password for account upkeep. The second group takes a user
 * ID and the device values, and carries the cycle AIPostManage uses: login, count query, upload,
 * download and download confirmation. Out parameters get a default before the remote call, so a
 * caller reading them after a failure sees that default. Most are filled from the response only
 * when the result is 1.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.ServiceModel;

namespace AIPostLib
{
	/// <summary>
	/// ログのレコード
	/// </summary>
	public class LogRecord
	{
		/// <summary>
		/// 処理日付
		/// </summary>
		public DateTime AIDate;

		/// <summary>
		/// 処理種別 LICENSE_RECEIPT：領収書
		/// </summary>
		public string FilType = string.Empty;

		/// <summary>
		/// 登録経路
		/// </summary>
		public string FilePath = string.Empty;

		/// <summary>
		/// 処理件数
		/// </summary>
		public int Count;

		/// <summary>
		/// ログ1レコード
		/// </summary>
		/// <param name="AIDate">処理日付</param>
		/// <param name="FilType">処理種別</param>
		/// <param name="FilePath">登録経路</param>
		/// <param name="Count">処理件数</param>
		public LogRecord(DateTime AIDate, string FilType, string FilePath, int Count)
		{
			this.AIDate = AIDate;
			this.FilType = FilType;
			this.FilePath = FilePath;
			this.Count = Count;
		}
	}

	/// <summary>
	/// 解析データの依頼と結果の取得
	/// </summary>
	public class AIPostWebServiceManage
	{
		/// <summary>
		/// Web サービス
		/// </summary>
		private AIPostWS.AIPostWSSoapClient _aiservice;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AIPostWebServiceManage()
		{
			// The endpoint base is read from the "u" appSettings key. The key must be present,
			// because a null value would throw at the LastIndexOf below and the client would never
			// be built.
			string webServiceUrl = ConfigurationManager.AppSettings["u"];
			// Makes sure exactly one slash comes before the service file name, so base and base/
			// both become base/AIPostWS.asmx.
			if (webServiceUrl.LastIndexOf(@"/") != webServiceUrl.Length - 1)
			{
				webServiceUrl += @"/";
			}
			webServiceUrl += @"AIPostWS.asmx";
			// Chooses BasicHttpsBinding for an https address and BasicHttpBinding otherwise. Both
			// receive the same cookie and size settings.
			if (new Uri(webServiceUrl).Scheme.ToLower() == "https")
			{
				BasicHttpsBinding basicHttpsBind = new BasicHttpsBinding();
				// Cookies set by the service are kept and sent back on later calls through this
				// client.
				basicHttpsBind.AllowCookies = true;
				// 20971520 bytes is 20 × 1024 × 1024, the largest reply this client accepts, which
				// caps the size of a downloaded result image.
				basicHttpsBind.MaxReceivedMessageSize = 20971520;
				EndpointAddress basicHttpsAddress = new EndpointAddress(webServiceUrl);
				_aiservice = new AIPostWS.AIPostWSSoapClient(basicHttpsBind, basicHttpsAddress);
			}
			else
			{
				BasicHttpBinding basicHttpBind = new BasicHttpBinding();
				basicHttpBind.AllowCookies = true;
				basicHttpBind.MaxReceivedMessageSize = 20971520;
				EndpointAddress basicHttpAddress = new EndpointAddress(webServiceUrl);
				_aiservice = new AIPostWS.AIPostWSSoapClient(basicHttpBind, basicHttpAddress);
			}
		}

		#region ユーザーメンテナンスとして実装
		/// <summary>
		/// ユーザーログイン
		/// </summary>
		/// <param name="UserID">ユーザID</param>
		/// <param name="Password">パスワード</param>
		/// <param name="PId">デバイスID</param>
		/// <param name="PCN">デバイス名</param>
		/// <param name="LimitCount">枚数制限</param>
		/// <param name="MailAddress1">通知先アドレス1</param>
		/// <param name="MailAddress2">通知先アドレス2</param>
		/// <param name="MailAddress3">通知先アドレス3</param>
		/// <param name="License">ライセンス情報</param>
		/// <returns>戻り値：1 成功</returns>
		public int LoginForPass(string UserID, string Password, string PId, string PCN, out int LimitCount, out string MailAddress1, out string MailAddress2, out string MailAddress3, out List<string> License)
		{
			LimitCount = 0;
			MailAddress1 = string.Empty;
			MailAddress2 = string.Empty;
			MailAddress3 = string.Empty;
			License = new List<string>();
			try
			{
				AIPostWS.UserData Data = new AIPostWS.UserData();
				// Data is replaced by the service's out value. The limit, the mail addresses and
				// the licence list are taken only on a result of 1, and any other code is passed
				// through unchanged.
				int Result = _aiservice.Login(UserID, Password, PId, PCN, out Data);
				if (Result == 1)
				{
					LimitCount = Data.LimitCount;
					MailAddress1 = Data.MailAddress1;
					MailAddress2 = Data.MailAddress2;
					MailAddress3 = Data.MailAddress3;
					License = Data.LicenseList;
				}
				return Result;
			}
			catch (Exception)
			{
				// Every exception, including a communication failure, becomes -1, and the out
				// values keep the defaults set above.
				return -1;
			}
		}

		/// <summary>
		/// ユーザーのパスワードを変更する
		/// </summary>
		/// <param name="UserID"></param>
		/// <param name="Password"></param>
		/// <param name="NewPassword"></param>
		/// <returns></returns>
		public int ChangePassword(string UserID, string Password, string NewPassword)
		{
			try
			{
				// Passes the service's own result code straight through. Only a thrown call is
				// mapped to -1.
				return _aiservice.ChangePassword(UserID, Password, NewPassword);
			}
			catch
			{
				return -1;
			}
		}
		/// <summary>
		/// ユーザーの制限値を変更する
		/// </summary>
		/// <param name="UserID"></param>
		/// <param name="Password"></param>
		/// <param name="LimitCount"></param>
		/// <param name="AlertMail1"></param>
		/// <param name="AlertMail2"></param>
		/// <param name="AlertMail3"></param>
		/// <returns></returns>
		public int ChangeLimit(string UserID, string Password, int LimitCount, string AlertMail1, string AlertMail2, string AlertMail3)
		{
			try
			{
				// The limit and the three alert addresses go out in one call, so all of them are
				// sent together each time.
				return _aiservice.ChangeLimit(UserID, Password, LimitCount, AlertMail1, AlertMail2, AlertMail3);
			}
			catch
			{
				return -1;
			}
		}
		/// <summary>
		/// 今月解析件数取得
		/// </summary>
		/// <param name="UserID"></param>
		/// <param name="Password"></param>
		/// <param name="AICount"></param>
		/// <returns></returns>
		public int CountThisMonth(string UserID, string Password, out Dictionary<string, int> AICount)
		{
			AICount = new Dictionary<string, int>();
			AIPostWS.LogCount[] CRs;
			try
			{
				// Each returned LogCount becomes one dictionary entry, keyed by its FilType code,
				// with its count as the value.
				int Result = _aiservice.GetLogThisMonthCount(UserID, Password, out CRs);
				if (Result == 1)
				{
					foreach (AIPostWS.LogCount Count in CRs)
					{
						// A repeated type code makes Add throw. The catch then returns -1 and
						// leaves AICount partly filled.
						AICount.Add(Count.FilType, Count.Count);
					}
				}
				return Result;
			}
			catch
			{
				return -1;
			}
		}
		/// <summary>
		/// 先月解析件数取得
		/// </summary>
		/// <param name="UserID"></param>
		/// <param name="Password"></param>
		/// <param name="AICount"></param>
		/// <returns></returns>
		public int CountLastMonth(string UserID, string Password, out Dictionary<string, int> AICount)
		{
			AICount = new Dictionary<string, int>();
			AIPostWS.LogCount[] CRs;
			try
			{
				// Works the same way as CountThisMonth and differs only in the remote method
				// called.
				int Result = _aiservice.GetLogOneMonthAgoCount(UserID, Password, out CRs);
				if (Result == 1)
				{
					foreach (AIPostWS.LogCount Count in CRs)
					{
						AICount.Add(Count.FilType, Count.Count);
					}
				}
				return Result;
			}
			catch
			{
				return -1;
			}
		}
		/// <summary>
		/// 先々月解析件数取得
		/// </summary>
		/// <param name="UserID"></param>
		/// <param name="Password"></param>
		/// <param name="AICount"></param>
		/// <returns></returns>
		public int CountMonthBeforeLast(string UserID, string Password, out Dictionary<string, int> AICount)
		{
			AICount = new Dictionary<string, int>();
			AIPostWS.LogCount[] CRs;
			try
			{
				// Works the same way as CountThisMonth and differs only in the remote method
				// called.
				int Result = _aiservice.GetLogTwoMonthAgoCount(UserID, Password, out CRs);
				if (Result == 1)
				{
					foreach (AIPostWS.LogCount Count in CRs)
					{
						AICount.Add(Count.FilType, Count.Count);
					}
				}
				return Result;
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// ログデータ取得
		/// </summary>
		/// <param name="UserID"></param>
		/// <param name="Password"></param>
		/// <param name="Logs"></param>
		/// <returns></returns>
		public int GetLogData(string UserID, string Password, out List<LogRecord> Logs)
		{
			Logs = new List<LogRecord>();
			AIPostWS.LogData[] Data;
			try
			{
				int Result = _aiservice.GetLogData(UserID, Password, out Data);
				if (Result == 1)
				{
					foreach (AIPostWS.LogData Log in Data)
					{
						// Each server row becomes one LogRecord, in the order received, and only
						// when the result is 1.
						Logs.Add(new LogRecord(Log.AIDate, Log.FilType, Log.FilePath, Log.Count));
					}
				}
				return Result;
			}
			catch
			{
				return -1;
			}
		}
		/// <summary>
		/// テストメール送信
		/// </summary>
		/// <param name="UserID"></param>
		/// <param name="Password"></param>
		/// <param name="MailAddress"></param>
		/// <returns></returns>
		public int SendTestMail(string UserID, string Password, string MailAddress)
		{
			try
			{
				// The address given here is passed unchanged, and the result code comes straight
				// from the service.
				return _aiservice.TestMail(UserID, Password, MailAddress);
			}
			catch
			{
				return -1;
			}
		}
		#endregion

		#region ローカル端末用
		/// <summary>
		/// ユーザーログイン
		/// </summary>
		/// <param name="UserID">ユーザID</param>
		/// <param name="PId">デバイスID</param>
		/// <param name="PCN">デバイス名</param>
		/// <param name="License">ライセンス情報</param>
		/// <returns></returns>
		public int LoginForPC(string UserID, string PId, string PCN, out List<string> License)
		{
			License = new List<string>();
			try
			{
				AIPostWS.UserData Data = new AIPostWS.UserData();
				// Only the user ID and the two device values are sent, with no password.
				// AIPostManage treats 1 as logged in and 100 as a signal to switch the service
				// off.
				int Result = _aiservice.LoginPC(UserID, PId, PCN, out Data);
				if (Result == 1)
				{
					// On any other result, License stays the new empty list, and AIPostManage
					// adopts that list as its licences.
					License = Data.LicenseList;
				}
				return Result;
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// 依頼件数と返信件数の取得
		/// </summary>
		/// <param name="UserID">ユーザID</param>
		/// <param name="PId">デバイスID</param>
		/// <param name="PCN">デバイス名</param>
		/// <param name="RequestCount">依頼件数</param>
		/// <param name="CompleteCount">返信件数</param>
		/// <returns></returns>

		public int GetRequestCount(string UserID, string PId, string PCN, out int RequestCount, out int CompleteCount)
		{
			// AIPostManage passes its count fields here as out arguments. If the call throws, both
			// fields end at -1, which blocks uploads and downloads until a later reload succeeds.
			RequestCount = -1;
			CompleteCount = -1;
			try
			{
				int Result = _aiservice.GetRequestCount(UserID, PId, PCN, out RequestCount, out CompleteCount);
				return Result;
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// 依頼ファイルのアップロード
		/// </summary>
		/// <param name="UserID">ユーザID</param>
		/// <param name="PId">デバイスID</param>
		/// <param name="PCN">デバイス名</param>
		/// <param name="FileType">種別</param>
		/// <param name="FilePath">パス</param>
		/// <param name="FileBinary">画像データ</param>
		/// <returns></returns>
		public int Upload(string UserID, string PId, string PCN, string FileType, string FilePath, byte[] FileBinary)
		{
			try
			{
				// Type, relative path and image bytes travel together in one FileData message.
				AIPostWS.FileData Data = new AIPostWS.FileData();
				Data.FileType = FileType;
				Data.FilePath = FilePath;
				Data.FileBinary = FileBinary;

				return _aiservice.Upload(UserID, PId, PCN, Data);
			}
			catch (Exception)
			{
				return -1;
			}
		}

		/// <summary>
		/// 結果ファイルのダウンロード
		/// </summary>
		/// <param name="UserID">ユーザID</param>
		/// <param name="PId">デバイスID</param>
		/// <param name="PCN">デバイス名</param>
		/// <param name="FileType">種別</param>
		/// <param name="FilePath">パス</param>
		/// <param name="FileBinary">画像データ</param>
		/// <param name="ImageGuid">保管連番</param>
		/// <returns></returns>
		public int Download(string UserID, string PId, string PCN, out string FileType, out string FilePath, out byte[] FileBinary, out string ImageGuid)
		{
			FileType = string.Empty;
			FilePath = string.Empty;
			FileBinary = null;
			ImageGuid = string.Empty;
			try
			{
				AIPostWS.FileData Data = new AIPostWS.FileData();
				int Result = _aiservice.Download(UserID, PId, PCN, out Data);
				if (Result == 1)
				{
					// ImageGuid is kept so that DownloadComplete can confirm exactly this item
					// afterwards.
					FileType = Data.FileType;
					FilePath = Data.FilePath;
					FileBinary = Data.FileBinary;
					ImageGuid = Data.ImageGUID;
				}

				return Result;
			}
			catch (Exception)
			{
				return -1;
			}
		}

		/// <summary>
		/// ローカル端末でDLを完了したときと、連続エラーで以降の処理をしないときにサーバに通知する
		/// </summary>
		/// <param name="UserID">ユーザID</param>
		/// <param name="PId">デバイスID</param>
		/// <param name="PCN">デバイス名</param>
		/// <param name="ImageGuid">保管連番</param>
		/// <returns></returns>
		public int DownloadComplete(string UserID, string PId, string PCN, string ImageGuid)
		{
			try
			{
				// AIPostManage calls this after writing either the result or an error note. It
				// lowers its completed count only when this returns 1.
				return _aiservice.DownloadComplete(UserID, PId, PCN, ImageGuid);
			}
			catch
			{
				return -1;
			}
		}
		#endregion
	}
}
