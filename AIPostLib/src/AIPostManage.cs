/*
 * Drives one upload and one download step against the remote analysis service each time UpLoad or
 * DownLoad is called. UpLoad first runs Login, which refreshes the licence list when needed,
 * restarts folder watching through AIPostServiceManage and reloads the server's pending and
 * completed counts. It then takes one queued request image, moves it into a dated 03_Original
 * folder and sends its bytes. DownLoad relies on the IsLogin and CenterCompleteCount values left
 * by Login: it fetches one result, writes it under a dated 02_解析結果 folder and confirms receipt to
 * the server. CenterRequestCount gates uploads, so a file is sent only while the server reports no
 * pending request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace AIPostLib
{
	/// <summary>
	/// AI解析サービス制御
	/// </summary>
	public class AIPostManage
	{
		/// <summary>
		/// AI解析情報のログ
		/// </summary>
		private LogWriter _log = new LogWriter();

		/// <summary>
		/// ローカルの設定情報
		/// </summary>
		private LocalSettings _LocalSettings = new LocalSettings(true);

		/// <summary>
		/// ファイルの監視、ファイルの上げ下げ
		/// </summary>
		private AIPostServiceManage _service = new AIPostServiceManage();

		/// <summary>
		/// 解析データの依頼と結果の取得
		/// </summary>
		private AIPostWebServiceManage _webService = new AIPostWebServiceManage();

		/// <summary>
		/// サーバー側のライセンスリスト
		/// </summary>
		private List<string> License = new List<string>();

		/// <summary>
		/// サーバー側に保管されている解析前件数
		/// </summary>
		private int CenterRequestCount = -1;

		/// <summary>
		/// サーバー側に保管されている解析後未取得件数
		/// </summary>
		private int CenterCompleteCount = -1;

		/// <summary>
		/// フォルダのアクセスに成功したか
		/// </summary>
		private bool IsLogin = false;

		/// <summary>
		/// 最後に上げ下げした日時
		/// </summary>
		private DateTime LastLoginTime = DateTime.Now;

		/// <summary>
		/// ライセンス等を強制読み込みするか
		/// </summary>
		private bool IsForcedReload = false;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AIPostManage()
		{
		}

		/// <summary>
		/// 解析依頼データのアップデート
		/// </summary>
		public void UpLoad()
		{
			// Login has to run first, because it refreshes RequestwaitFile and CenterRequestCount,
			// which the checks below read.
			Login();
			if (_service.RequestwaitFile.Count == 0)
			{
				return;
			}
			// Uploads proceed only when the server reports exactly zero pending requests. The
			// initial or failed value of -1 also blocks them. After a successful upload the count
			// is set to 1, so no further file is sent until ReloadCenterCount reads 0 again.
			if (CenterRequestCount != 0)
			{
				return;
			}

			// Takes whichever entry the dictionary enumerates first. The key is the full watched
			// path, and the value carries the type code and the path relative to the request
			// folder.
			KeyValuePair<string, UpFile> FileItem = _service.RequestwaitFile.First();
			string FilePath = FileItem.Key;
			// A queued file that was deleted or moved away after it was detected is dropped from
			// the queue without being uploaded.
			if (!File.Exists(FilePath))
			{
				try
				{
					_service.RequestwaitFile.TryRemove(FilePath, out _);
				}
				catch { }
				return;
			}
			//申し訳程度の対策。来ない時はまだまだある。こぷっ
			if (_service.IsFileLocked(FilePath))
			{
				return;
			}
			Thread.Sleep(10);

			// Allows up to five retries, sleeping 100, 200, 300, 400 and 500 ms (1.5 s in total)
			// before giving up.
			int RetryCount = 0;
			byte[] FileData = null;
			string OriginalFilePath = string.Empty;
			string ResultFilePath = string.Empty;
			while (true)
			{
				try
				{
					// The file is read and moved until a pass has done both, so a retry resends the
					// same bytes instead of looking for a file that is no longer in the request
					// folder, and nothing is sent while the original is still there.
					if (FileData == null)
					{
						string FileTypeFolder = string.Empty;
						switch (FileItem.Value.FileType)
						{
							case "RECEIPT":
								FileTypeFolder = "領収書";
								break;
							case "PASSBOOK":
								FileTypeFolder = "通帳";
								break;
							case "INVOICE":
								FileTypeFolder = "請求書";
								break;
							default:
								break;
						}
						string BasePath = DateTime.Now.ToString("yyyyMMdd");
						OriginalFilePath = Path.Combine(_LocalSettings.GetAIFolder(), "AIポスト", FileTypeFolder, "03_Original");
						ResultFilePath = Path.Combine(_LocalSettings.GetAIFolder(), "AIポスト", FileTypeFolder, "02_解析結果");
						// The relative path keeps any subfolders below 01_依頼. For sub\a.jpg, the
						// original goes to 03_Original\sub\<yyyyMMdd>\a.jpg and the result name
						// becomes 02_解析結果\sub\<yyyyMMdd>\a.jpg.
						OriginalFilePath = Path.Combine(OriginalFilePath, FileItem.Value.FilePath);
						ResultFilePath = Path.Combine(ResultFilePath, FileItem.Value.FilePath);
						OriginalFilePath = Path.Combine(Path.GetDirectoryName(OriginalFilePath), BasePath);
						ResultFilePath = Path.Combine(Path.GetDirectoryName(ResultFilePath), BasePath);
						Directory.CreateDirectory(OriginalFilePath);
						Directory.CreateDirectory(ResultFilePath);
						// ResultFilePath is used only as the base name for an error note on
						// failure, because successful results are written by DownLoad.
						OriginalFilePath = getUniqueFilePath(OriginalFilePath, Path.GetFileName(FilePath));
						ResultFilePath = getUniqueFilePath(ResultFilePath, Path.GetFileName(FilePath));
						// Read once the names are built, so that a file that cannot be read gets
						// its error note where the result would have gone.
						byte[] ReadData = _service.ReadFile(FilePath);
						// Moving the original out of the request folder stops a later rescan from
						// queuing it again.
						File.Move(FilePath, OriginalFilePath);
						FileData = ReadData;
					}
					// A return of 1 means the upload was accepted. Any other value is retried,
					// including the -1 that Upload returns when the call throws.
					if (_webService.Upload(_LocalSettings.UserID, _LocalSettings.GetWinProductId, _LocalSettings.GetPcName, FileItem.Value.FileType, FileItem.Value.FilePath, FileData) == 1)
					{
						try
						{
							// Marks a request as outstanding, so the next UpLoad call waits until
							// the reloaded server count is 0.
							CenterRequestCount = 1;
							_service.RequestwaitFile.TryRemove(FilePath, out _);
						}
						catch { }
					}
					else
					{
						if (RetryCount < 5)
						{
							RetryCount++;
							Thread.Sleep(RetryCount * 100);
							continue;
						}
						else
						{
							// After the fifth retry the entry is removed, and a text note such as
							// a.jpg.txt is written where the result would have gone.
							_service.RequestwaitFile.TryRemove(FilePath, out _);
							CreateErrFile(string.Format("{0}.txt", ResultFilePath), "AI解析に失敗しました。\r\nインターネットへの接続状況を確認してください。");
						}
					}
				}
				catch
				{
					// Exceptions from reading, creating folders or moving the file take the same
					// retry schedule, and the same end, as a rejected upload.
					if (RetryCount < 5)
					{
						RetryCount++;
						Thread.Sleep(RetryCount * 100);
						continue;
					}
					else
					{
						_service.RequestwaitFile.TryRemove(FilePath, out _);
						CreateErrFile(string.Format("{0}.txt", ResultFilePath), "AI解析に失敗しました。\r\nインターネットへの接続状況を確認してください。");
					}
				}
				// Leaves the loop after success or after giving up. Only the continue statements
				// above start another pass.
				break;
			}
		}

		/// <summary>
		/// 解析済みファイルのダウンロード
		/// </summary>
		public void DownLoad()
		{
			// Every guard returns quietly. Both IsLogin and CenterCompleteCount are set only
			// through Login, which runs inside UpLoad, so nothing is downloaded until a login has
			// succeeded and the server has reported completed items.
			if (!_LocalSettings.IsAIService()) { return; }
			if (String.IsNullOrEmpty(_LocalSettings.GetAIFolder())) { return; }
			if (!IsLogin) { return; }
			if (CenterCompleteCount < 1) { return; }

			string FileType = string.Empty;
			string FilePath = string.Empty;
			byte[] FileBinary = null;
			string ImageGuid = string.Empty;
			try
			{
				// If the connection fails, this round is skipped without logging.
				_LocalSettings.ConnectServer();
			}
			catch
			{
				//サーバーとつながらない時
				return;
			}
			// Fetches one result per call. The out values stay empty, with FileBinary null, unless
			// the result code is 1.
			if (_webService.Download(_LocalSettings.UserID, _LocalSettings.GetWinProductId, _LocalSettings.GetPcName, out FileType, out FilePath, out FileBinary, out ImageGuid) == 1)
			{
				string FileTypeFolder = string.Empty;
				switch (FileType)
				{
					case "RECEIPT":
						FileTypeFolder = "領収書";
						break;
					case "PASSBOOK":
						FileTypeFolder = "通帳";
						break;
					case "INVOICE":
						FileTypeFolder = "請求書";
						break;
					default:
						break;
				}
				string RetName = string.Empty;
				string BasePath = DateTime.Now.ToString("yyyyMMdd");
				string RetPath = Path.Combine(_LocalSettings.GetAIFolder(), "AIポスト", FileTypeFolder, "02_解析結果");
				string RetBasePath = RetPath;
				RetPath = Path.Combine(RetBasePath, FilePath);
				// FilePath comes from the server. If combining it would land outside 02_解析結果, only
				// its file name is kept, so ..\..\x.jpg becomes x.jpg directly under the result
				// folder.
				if (!IsInsideFolder(RetBasePath, RetPath))
				{
					RetPath = Path.Combine(RetBasePath, Path.GetFileName(FilePath));
				}
				RetName = Path.GetFileName(RetPath);
				// As in UpLoad, the date folder goes below any subfolder. getUniqueFilePath then
				// adds (1), (2) and so on, so an earlier result with the same name is never
				// overwritten.
				RetPath = Path.Combine(Path.GetDirectoryName(RetPath), BasePath);
				Directory.CreateDirectory(RetPath);
				RetPath = getUniqueFilePath(RetPath, RetName);
				bool IsCreated = true;
				if (FileBinary != null)
				{
					IsCreated = CreateFile(RetPath, FileBinary);
				}
				else
				{
					// A success code with no image data produces an error note instead of an image
					// file.
					CreateErrFile(string.Format("{0}.txt", RetPath), "AI解析に失敗しました。正しい画像ファイルか確認してください。");
				}
				// Receipt is confirmed even when only the error note was written, but not when the
				// image could not be written, so the server keeps it for a later call. The local
				// count is lowered only when the server accepts the confirmation, and at 0 further
				// downloads wait for the next count reload.
				if (IsCreated && _webService.DownloadComplete(_LocalSettings.UserID, _LocalSettings.GetWinProductId, _LocalSettings.GetPcName, ImageGuid) == 1)
				{
					CenterCompleteCount--;
				}
			}
		}

		/// <summary>
		/// パスが親フォルダの配下にあるか判定する
		/// </summary>
		/// <param name="BasePath">親フォルダパス</param>
		/// <param name="TargetPath">対象パス</param>
		/// <returns></returns>
		private bool IsInsideFolder(string BasePath, string TargetPath)
		{
			// Appending exactly one separator after trimming keeps a sibling folder such as
			// 02_解析結果X from passing the prefix test. GetFullPath resolves any .. segments first,
			// and the comparison ignores case.
			string FullBase = Path.GetFullPath(BasePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string FullTarget = Path.GetFullPath(TargetPath);
			return FullTarget.StartsWith(FullBase, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// 同一ファイルが存在しない場合にフォルダパスを合成
		/// </summary>
		/// <param name="BasePath">親フォルダパス</param>
		/// <param name="FileName">ファイル名</param>
		/// <returns></returns>
		private string getUniqueFilePath(string BasePath, string FileName)
		{
			string RetPath = Path.Combine(BasePath, Path.GetFileName(FileName));
			int i = 0;
			// Tries a.jpg first, then a(1).jpg, a(2).jpg and so on, until no file with that name
			// exists.
			while (File.Exists(RetPath))
			{
				RetPath = Path.Combine(BasePath, string.Format("{0}({1}){2}", Path.GetFileNameWithoutExtension(FileName), ++i, Path.GetExtension(FileName)));
			}
			return RetPath;
		}

		/// <summary>
		/// 結果エラーのファイル作成
		/// </summary>
		/// <param name="FilePath"></param>
		/// <param name="ErrValue"></param>
		public void CreateErrFile(string FilePath, string ErrValue)
		{
			try
			{
				// Overwrites any existing file because append is false. Every failure is
				// swallowed, so callers never learn whether the note was written.
				using (StreamWriter wr = new StreamWriter(FilePath, false))
				{
					wr.WriteLine(ErrValue);
				}
			}
			catch { }
		}

		/// <summary>
		/// 結果ファイル作成
		/// </summary>
		/// <param name="ImageFilePath">画像ファイルパス</param>
		/// <param name="ImageData">画像情報</param>
		/// <returns>true: 書き込めた</returns>
		public bool CreateFile(string ImageFilePath, byte[] ImageData)
		{
			try
			{
				// File.Create truncates an existing file of the same name, and a write error gives
				// false.
				using (FileStream fs = File.Create(ImageFilePath))
				{
					fs.Write(ImageData, 0, ImageData.Length);
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// WebServiceのログイン
		/// </summary>
		private void Login()
		{
			int Result;
			try
			{
				// If the settings cannot connect, the whole step is skipped. The watchers, licence
				// list and counts stay as they were.
				_LocalSettings.ConnectServer();
			}
			catch (Exception ex)
			{
				_log.WriteLog("フォルダへのアクセスに失敗", ex.Message + "\r\n" + ex.StackTrace);
				return;
			}
			Result = 1;
			if (_LocalSettings.IsAIService())
			{
				// Logs in again when a reset is requested, after a failed login, on the first call
				// after the calendar day changes, or once six hours have passed since the last
				// attempt.
				if (_LocalSettings.IsReset
					|| !IsLogin
					|| LastLoginTime.ToString("yyyy/MM/dd") != DateTime.Now.ToString("yyyy/MM/dd")
					|| LastLoginTime.AddMinutes(360) < DateTime.Now)
				{
					// License is replaced even on failure, in which case it becomes the empty list
					// from LoginForPC. ReStart below then enables no watcher.
					Result = _webService.LoginForPC(_LocalSettings.UserID, _LocalSettings.GetWinProductId, _LocalSettings.GetPcName, out License);
					LastLoginTime = DateTime.Now;
					IsLogin = (Result == 1);
					_LocalSettings.IsReset = false;
					// Forces ReStart to rebuild the watchers and rescan the folders, and forces a
					// count reload. Both apply only to this call, because the flag is cleared at
					// the end.
					IsForcedReload = true;
					// A result of 100 switches the AI service off in the local settings. The code
					// gives 100 no other meaning.
					if (Result == 100)
					{
						_LocalSettings.SetAIServiceOff();
					}
				}
				try
				{
					// Folders for each licensed type are created on every call, not only after a
					// new login.
					foreach (string Setting in License)
					{
						switch (Setting)
						{
							case "LICENSE_RECEIPT":
								_LocalSettings.CreateReceiptFolder(_LocalSettings.GetAIFolder());
								break;
							case "LICENSE_PASSBOOK":
								_LocalSettings.CreatePassbookFolder(_LocalSettings.GetAIFolder());
								break;
							case "LICENSE_INVOICE":
								_LocalSettings.CreateInvoiceFolder(_LocalSettings.GetAIFolder());
								break;
							default:
								break;
						}
					}
				}
				catch (Exception ex)
				{
					_log.WriteLog("フォルダの生成に失敗", ex.Message + "\r\n" + ex.StackTrace);
				}
			}
			// Runs even when the service is off, so that ReStart can stop the watchers and empty
			// the queue.
			_service.ReStart(_LocalSettings.IsAIService(), _LocalSettings.GetAIFolder(), License, IsForcedReload);
			//サーバー側の件数を取得 AIの状態に関わらず取得する。
			ReloadCenterCount(IsLogin && IsForcedReload);
			IsForcedReload = false;
		}

		/// <summary>
		/// サーバーの件数を読み直す
		/// </summary>
		/// <param name="ForcedReload"></param>
		private void ReloadCenterCount(bool ForcedReload = false)
		{
			// && binds tighter than ||, so this reloads when forced, or when logged in with a
			// pending count other than 0. Once the server reports 0 pending, the completed count
			// is refreshed only on the next forced reload. If the remote call throws, both fields
			// end at -1.
			if (ForcedReload || IsLogin && CenterRequestCount != 0)
			{
				_webService.GetRequestCount(_LocalSettings.UserID, _LocalSettings.GetWinProductId, _LocalSettings.GetPcName, out CenterRequestCount, out CenterCompleteCount);
			}

		}
	}
}
