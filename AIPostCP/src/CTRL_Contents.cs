/*
 * Switches one content area between a settings page and a history page using two mutually
 * exclusive menu buttons, and gives both pages the constructor's user on load; logout signs that
 * user out, then raises Commit.
 */
using AIPostLib;
using System;
using System.Windows.Forms;

namespace AIPostCP
{
	public partial class CTRL_Contents : UserControl
	{
		private User? _UserData;

		public event EventHandler? Commit;

		public
		CTRL_Contents(User UserData)
		{
			InitializeComponent();

			_UserData = UserData;
		}

		private void CTRL_Contents_Load(object? sender, EventArgs e)
		{
			contentsSettings!.Dock = DockStyle.Fill;
			contentsHistory!.Dock = DockStyle.Fill;

			contentsSettings.Initialize(_UserData);
			contentsHistory.Initialize(_UserData);

			menuSettings!.Selected = true;
		}

		private void menuSettings_SelectedChanged(object? sender, EventArgs e)
		{
			if(menuSettings!.Selected)
			{
				// Clearing the other button keeps exactly one selected; if that fires its handler,
				// the Selected check there makes it do nothing.
				menuHistory!.Selected = false;
				ShowSettings();
			}
		}

		private void menuHistory_SelectedChanged(object? sender, EventArgs e)
		{
			if(menuHistory!.Selected)
			{
				menuSettings!.Selected = false;
				ShowHistory();
			}
		}

		private void ShowSettings()
		{
			contentsSettings!.Visible = true;
			contentsHistory!.Visible = false;
		}

		private void ShowHistory()
		{
			contentsSettings!.Visible = false;
			// Reloads before showing, so the log is current each time the page opens.
			contentsHistory!.LogsReload();
			contentsHistory.Visible = true;
		}

		private void buttonLogout_Click(object? sender, EventArgs e)
		{
			_UserData!.Logout();

			// With no subscribers, the user is still logged out but no one is notified.
			if(Commit != null)
			{
				Commit(this, EventArgs.Empty);
			}
		}
	}
}
