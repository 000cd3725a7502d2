/*
 * The history page: lists the user's analysis log from the service (date, type, path, count).
 */
using AIPostLib;
using System.Collections.Generic;
using System.Windows.Forms;

namespace AIPostCP
{
	public class CTRL_History : UserControl
	{
		private User? _UserData;

		public CTRL_History()
		{
			InitializeComponent();
		}

		public void Initialize(User? UserData)
		{
			_UserData = UserData;
		}

		/// <summary>
		/// 解析ログを読み直す
		/// </summary>
		public void LogsReload()
		{
			// The list is cleared before the service call, so a failed call leaves it empty
			// instead of showing earlier rows.
			listLogs!.Items.Clear();
			List<LogRecord> Logs;
			// Any result other than 1 counts as failure. _UserData must already be set by
			// Initialize, or the dereference throws.
			if(new AIPostWebServiceManage().GetLogData(_UserData!.UserID, _UserData.Password, out Logs) != 1)
			{
				return;
			}
			foreach(LogRecord Log in Logs)
			{
				// The four cells follow the order of the columns added in InitializeComponent.
				listLogs.Items.Add(new ListViewItem(new string[] { Log.AIDate.ToString("yyyy/MM/dd HH:mm"), Log.FilType, Log.FilePath, Log.Count.ToString() }));
			}
		}

		private void InitializeComponent()
		{
			listLogs = new ListView();
			SuspendLayout();
			// 
			// listLogs
			// 
			listLogs.Columns.Add("日付", 120);
			listLogs.Columns.Add("種別", 130);
			listLogs.Columns.Add("パス", 250);
			listLogs.Columns.Add("件数", 60, HorizontalAlignment.Right);
			listLogs.Dock = DockStyle.Fill;
			listLogs.FullRowSelect = true;
			listLogs.Name = "listLogs";
			listLogs.View = View.Details;
			// 
			// CTRL_History
			// 
			Controls.Add(listLogs);
			Name = "CTRL_History";
			ResumeLayout(false);
		}

		private ListView? listLogs;
	}
}
