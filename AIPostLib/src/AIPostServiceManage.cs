/*
 * Keeps the queue of request images that AIPostManage uploads. One FileSystemWatcher per document
 * type watches that type's 01_依頼 folder and all its subfolders. Creation events, rename events and
 * a full folder scan on every rebuild all pass through Jpgfile_Create, which adds each existing
 * .jpg to RequestwaitFile. Each entry is keyed by full path and holds the type code and the path
 * relative to the request folder. ReStart is the only entry point that changes watcher state: it
 * works out the active types from the licence list and rebuilds only when the root, the active set
 * or the reload flag has changed. FileSystemWatcher raises its events on thread-pool threads, so
 * RequestwaitFile is reached both from there and from AIPostManage, and is a ConcurrentDictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AIPostLib
{
	/// <summary>
	/// 依頼ファイル
	/// </summary>
	public class UpFile
	{
		/// <summary>
		/// 依頼ファイルのファイル種別
		/// </summary>
		public string FileType = string.Empty;

		/// <summary>
		/// 依頼ファイルのフルパス
		/// </summary>
		public string FilePath = string.Empty;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public UpFile()
		{
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="FileType">レポジトリ種別</param>
		/// <param name="FilePath">依頼フォルダ内のフルパス</param>
		public UpFile(string FileType, string FilePath)
		{
			// FilePath holds the path relative to the type's 01_依頼 folder, as produced by GetPath,
			// such as sub\a.jpg.
			this.FileType = FileType;
			this.FilePath = FilePath;
		}

	}

	/// <summary>
	/// 監視フォルダを監視し、依頼ファイルの検知、結果ファイルの配置
	/// </summary>
	public class AIPostServiceManage
	{
		/// <summary>
		/// 領収書のライセンスが有効かどうか
		/// </summary>
		private bool _License_Receipt = false;

		/// <summary>
		/// 通帳のライセンスが有効かどうか
		/// </summary>
		private bool _License_Passbook = false;

		/// <summary>
		/// 請求書のライセンスが有効かどうか
		/// </summary>
		private bool _License_Invoice = false;

		/// <summary>
		/// ファイルシステムウォチャー
		/// </summary>
		private FileSystemWatcher _FswReceipt = new FileSystemWatcher();

		/// <summary>
		/// ファイルシステムウォチャー
		/// </summary>
		private FileSystemWatcher _FswPassbook = new FileSystemWatcher();

		/// <summary>
		/// ファイルシステムウォチャー
		/// </summary>
		private FileSystemWatcher _FswInvoice = new FileSystemWatcher();

		/// <summary>
		/// 依頼していないけど、依頼するファイル
		/// </summary>
		public ConcurrentDictionary<string, UpFile> RequestwaitFile = new ConcurrentDictionary<string, UpFile>();

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public AIPostServiceManage()
		{
			// Stop runs before any Path is set. Nothing is raised until SetFolder assigns a folder
			// and enables a watcher.
			Stop();

			// *.* passes every name, and the .jpg test is made later in Jpgfile_Create.
			_FswReceipt.Filter = @"*.*";
			// This is larger than the default 8192-byte buffer, so a burst of many new files is
			// less likely to overflow it.
			_FswReceipt.InternalBufferSize = 65536;	//約64KB
			// Each watcher also reports directory names, so a folder created or renamed there
			// reaches Jpgfile_Create and is scanned as a whole.
			_FswReceipt.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName;
			_FswReceipt.IncludeSubdirectories = true;
			// Created covers new files. Renamed covers files that arrive under another name and
			// are renamed to .jpg afterwards.
			_FswReceipt.Created += ReceiptFile_Create;
			_FswReceipt.Renamed += ReceiptFile_Renamed;

			_FswPassbook.Filter = @"*.*";
			_FswPassbook.InternalBufferSize = 65536;	//約64KB
			_FswPassbook.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName;
			_FswPassbook.IncludeSubdirectories = true;
			_FswPassbook.Created += PassbookFile_Create;
			_FswPassbook.Renamed += PassbookFile_Renamed;

			_FswInvoice.Filter = @"*.*";
			_FswInvoice.InternalBufferSize = 65536;	//約64KB
			_FswInvoice.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName;
			_FswInvoice.IncludeSubdirectories = true;
			_FswInvoice.Created += InvoiceFile_Create;
			_FswInvoice.Renamed += InvoiceFile_Renamed;
		}

		private string _RootDirectory = string.Empty;

		/// <summary>
		/// 再起動
		/// </summary>
		/// <param name="AIService">監視設定</param>
		/// <param name="RootDirectory">ルートディレクトリ</param>
		/// <param name="License">ライセンス</param>
		/// <param name="Reload">再読込するか</param>
		public void ReStart(bool AIService, string RootDirectory, List<string> License, bool Reload)
		{
			// When the service is off or there is no root folder, watching stops and every pending
			// entry is discarded.
			if (!AIService || String.IsNullOrEmpty(RootDirectory))
			{
				Stop();
				RequestwaitFile.Clear();
				return;
			}
			_License_Receipt = License.Contains("LICENSE_RECEIPT");
			_License_Passbook = License.Contains("LICENSE_PASSBOOK");
			_License_Invoice = License.Contains("LICENSE_INVOICE");
			// Rebuilding is skipped when the root and each watcher's enabled state already match
			// the licences, unless a reload is forced. This keeps the queue intact across routine
			// calls.
			if (_RootDirectory == RootDirectory
				&& _FswReceipt.EnableRaisingEvents == _License_Receipt
				&& _FswPassbook.EnableRaisingEvents == _License_Passbook
				&& _FswInvoice.EnableRaisingEvents == _License_Invoice
				&& !Reload)
			{
				return;
			}
			Stop();
			// The queue is cleared and then refilled by InitDirectoryCheck, so files already
			// sitting in the request folders are picked up again.
			RequestwaitFile.Clear();
			_RootDirectory = RootDirectory;
			// SetFolder enables the watchers before the scan, so a file that arrives in between is
			// seen by one or the other, and a file seen by both is queued once.
			SetFolder();
			InitDirectoryCheck();
		}

		/// <summary>
		/// 起動時にフォルダを確認する
		/// </summary>
		private void InitDirectoryCheck()
		{
			string FilePathReceipt = Path.Combine(_RootDirectory, "AIポスト", "領収書", "01_依頼");
			string FilePathPassbook = Path.Combine(_RootDirectory, "AIポスト", "通帳", "01_依頼");
			string FilePathInvoice = Path.Combine(_RootDirectory, "AIポスト", "請求書", "01_依頼");
			try
			{
				if (_License_Receipt)
				{
					DirectoryCheck(FilePathReceipt, "RECEIPT");
				}
				if (_License_Passbook)
				{
					DirectoryCheck(FilePathPassbook, "PASSBOOK");
				}
				if (_License_Invoice)
				{
					DirectoryCheck(FilePathInvoice, "INVOICE");
				}

			}
			catch { }
		}

		/// <summary>
		/// フォルダ内をすべての画像ファイルをチェック
		/// </summary>
		/// <param name="Folder"></param>
		/// <param name="Filetype"></param>
		private void DirectoryCheck(string Folder, string Filetype)
		{
			try
			{
				if (Directory.Exists(Folder))
				{
					// Searches all subfolders. Upper-casing the extension makes .jpg and .JPG
					// match, but .jpeg does not.
					IEnumerable<string> Files = Directory.EnumerateFiles(Folder, "*.*", SearchOption.AllDirectories);
					foreach (string s in Files)
					{
						// Any enumeration error ends the scan silently, and entries queued before
						// the error stay queued.
						if (@".JPG" == Path.GetExtension(s).ToUpper())
						{
							Jpgfile_Create(s, Filetype);
						}
					}
				}
			}
			catch { }
		}

		/// <summary>
		/// 監視フォルダの有効化
		/// </summary>
		private void SetFolder()
		{
			string CheckFolder = string.Empty;
			if (_License_Receipt)
			{
				try
				{
					// Creates the type folder with 01_依頼, 02_解析結果 and 03_Original beneath it,
					// ignoring errors. The watcher is enabled only if the request folder exists
					// afterwards. The passbook and invoice blocks below repeat the same steps.
					Directory.CreateDirectory(Path.Combine(_RootDirectory, "AIポスト", "領収書"));
					Directory.CreateDirectory(Path.Combine(_RootDirectory, "AIポスト", "領収書", "01_依頼"));
					Directory.CreateDirectory(Path.Combine(_RootDirectory, "AIポスト", "領収書", "02_解析結果"));
					Directory.CreateDirectory(Path.Combine(_RootDirectory, "AIポスト", "領収書", "03_Original"));
				}
				catch { }
				CheckFolder = Path.Combine(_RootDirectory, "AIポスト", "領収書", "01_依頼");
				try
				{
					if (Directory.Exists(CheckFolder))
					{
						_FswReceipt.Path = CheckFolder;
						_FswReceipt.EnableRaisingEvents = _License_Receipt;
					}
				}
				catch { }
			}
			if (_License_Passbook)
			{
				try
				{
					Directory.CreateDirectory(Path.Combine(_RootDirectory, "AIポスト", "通帳"));
					Directory.CreateDirectory(Path.Combine(_RootDirectory, "AIポスト", "通帳", "01_依頼"));
					Directory.CreateDirectory(Path.Combine(_RootDirectory, "AIポスト", "通帳", "02_解析結果"));
					Directory.CreateDirectory(Path.Combine(_RootDirectory, "AIポスト", "通帳", "03_Original"));
				}
				catch { }
				CheckFolder = Path.Combine(_RootDirectory, "AIポスト", "通帳", "01_依頼");
				try
				{
					if (Directory.Exists(CheckFolder))
					{
						_FswPassbook.Path = CheckFolder;
						_FswPassbook.EnableRaisingEvents = _License_Passbook;
					}
				}
				catch { }
			}
			if (_License_Invoice)
			{
				try
				{
					Directory.CreateDirectory(Path.Combine(_RootDirectory, "AIポスト", "請求書"));
					Directory.CreateDirectory(Path.Combine(_RootDirectory, "AIポスト", "請求書", "01_依頼"));
					Directory.CreateDirectory(Path.Combine(_RootDirectory, "AIポスト", "請求書", "02_解析結果"));
					Directory.CreateDirectory(Path.Combine(_RootDirectory, "AIポスト", "請求書", "03_Original"));
				}
				catch { }
				CheckFolder = Path.Combine(_RootDirectory, "AIポスト", "請求書", "01_依頼");
				try
				{
					if (Directory.Exists(CheckFolder))
					{
						_FswInvoice.Path = CheckFolder;
						_FswInvoice.EnableRaisingEvents = _License_Invoice;
					}
				}
				catch { }
			}
		}
		/// <summary>
		/// 監視フォルダの無効化
		/// </summary>
		private void Stop()
		{
			// Disabling a watcher leaves its handlers attached, so SetFolder can enable it again
			// without subscribing twice.
			_FswReceipt.EnableRaisingEvents = false;
			_FswPassbook.EnableRaisingEvents = false;
			_FswInvoice.EnableRaisingEvents = false;
		}

		/// <summary>
		/// 領収書ファイル追加時の処理
		/// </summary>
		/// <param name="source"></param>
		/// <param name="e"></param>
		private void ReceiptFile_Create(object source, FileSystemEventArgs e)
		{
			// The three Created handlers differ only in the type code they pass on.
			Jpgfile_Create(e.FullPath, "RECEIPT");
		}

		/// <summary>
		/// 通帳ファイル追加時の処理
		/// </summary>
		/// <param name="source"></param>
		/// <param name="e"></param>
		private void PassbookFile_Create(object source, FileSystemEventArgs e)
		{
			Jpgfile_Create(e.FullPath, "PASSBOOK");
		}

		/// <summary>
		/// 請求書ファイル追加時の処理
		/// </summary>
		/// <param name="source"></param>
		/// <param name="e"></param>
		private void InvoiceFile_Create(object source, FileSystemEventArgs e)
		{
			Jpgfile_Create(e.FullPath, "INVOICE");
		}

		/// <summary>
		/// 領収書ファイル名変更時の処理
		/// </summary>
		/// <param name="source"></param>
		/// <param name="e"></param>
		private void ReceiptFile_Renamed(object source, RenamedEventArgs e)
		{
			// For a rename, FullPath is the new name, so a file renamed from a temporary name to
			// .jpg is queued.
			Jpgfile_Create(e.FullPath, "RECEIPT");
		}

		/// <summary>
		/// 通帳ファイル名変更時の処理
		/// </summary>
		/// <param name="source"></param>
		/// <param name="e"></param>
		private void PassbookFile_Renamed(object source, RenamedEventArgs e)
		{
			Jpgfile_Create(e.FullPath, "PASSBOOK");
		}

		/// <summary>
		/// 請求書ファイル名変更時の処理
		/// </summary>
		/// <param name="source"></param>
		/// <param name="e"></param>
		private void InvoiceFile_Renamed(object source, RenamedEventArgs e)
		{
			Jpgfile_Create(e.FullPath, "INVOICE");
		}

		/// <summary>
		/// Jpgファイル作成処理
		/// </summary>
		/// <param name="FilePath"></param>
		/// <param name="FileType"></param>
		private void Jpgfile_Create(string FilePath, string FileType)
		{
			// A path that does not exist as a file is treated as a folder and scanned.
			// DirectoryCheck does nothing if it is not a folder either.
			if (File.Exists(FilePath))
			{
				if (@".JPG" == Path.GetExtension(FilePath).ToUpper())
				{
					// Repeated events, or a rescan, for a path that is already queued add nothing.
					if (!RequestwaitFile.ContainsKey(FilePath))
					{
						string FileName = GetPath(FileType, FilePath);
						// A path outside the type's request folder gives an empty relative path
						// and is not queued.
						if (!string.IsNullOrEmpty(FileName))
						{
							RequestwaitFile.TryAdd(FilePath, new UpFile(FileType, FileName));
						}
					}
				}
			}
			else
			{
				DirectoryCheck(FilePath, FileType);
			}
		}

		/// <summary>
		/// ファイルがある階層のパスから、ファイルのパスを取得する
		/// </summary>
		/// <param name="FileType"></param>
		/// <param name="FullPath"></param>
		/// <returns></returns>
		private string GetPath(string FileType, string FullPath)
		{
			string FolderName = string.Empty;
			switch (FileType)
			{
				case "RECEIPT":
					FolderName = "領収書";
					break;
				case "PASSBOOK":
					FolderName = "通帳";
					break;
				case "INVOICE":
					FolderName = "請求書";
					break;
				default:
					return string.Empty;
			}
			// Builds <root>\AIポスト\<type>\01_依頼\ with a trailing separator. With root C:\R, the
			// path C:\R\AIポスト\領収書\01_依頼\sub\a.jpg yields sub\a.jpg, and a path with any other
			// prefix yields an empty string.
			string RequestFolder = Path.Combine(_RootDirectory, "AIポスト", FolderName, "01_依頼") + Path.DirectorySeparatorChar;
			if (FullPath.IndexOf(RequestFolder) != 0)
			{
				return string.Empty;
			}
			return FullPath.Substring(RequestFolder.Length);
		}

		/// <summary>
		/// バイナリ形式でファイルを読み込む
		/// </summary>
		/// <param name="FilePath"></param>
		/// <returns></returns>
		public byte[] ReadFile(string FilePath)
		{
			using (FileStream fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
			{
				// Reads the whole file into one array sized from the stream length. AIPostManage
				// calls this before moving the file into 03_Original.
				byte[] fileBytes = new byte[fs.Length];
				fs.Read(fileBytes, 0, fileBytes.Length);
				return fileBytes;
			}
		}

		/// <summary>
		/// ファイルが処理中か判定する
		/// </summary>
		/// <param name="FilePath"></param>
		/// <returns></returns>
		public bool IsFileLocked(string FilePath)
		{
			try
			{
				// Tries an exclusive read-write open. An IOException, such as a sharing violation
				// while another process writes, counts as locked. Only IOException is caught here,
				// so other exceptions reach the caller.
				FileStream stream = new FileStream(FilePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
				stream.Close();
			}
			catch (IOException)
			{
				return true;
			}
			return false;
		}

	}
}
