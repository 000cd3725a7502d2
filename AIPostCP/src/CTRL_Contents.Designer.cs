using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace AIPostCP
{
	partial class CTRL_Contents
	{
		/// <summary>
		/// 必要なデザイナー変数です。
		/// </summary>
		private System.ComponentModel.IContainer? components = null;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region コンポーネント デザイナーで生成されたコード

		/// <summary>
		/// デザイナー サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディターで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			BasePanel = new TableLayoutPanel();
			panelMenu = new Panel();
			buttonLogout = new Label();
			menuHistory = new CTRL_MenuButton();
			menuSettings = new CTRL_MenuButton();
			panelContents = new Panel();
			contentsSettings = new CTRL_Settings();
			contentsHistory = new CTRL_History();
			BasePanel.SuspendLayout();
			panelMenu.SuspendLayout();
			panelContents.SuspendLayout();
			SuspendLayout();
			// 
			// BasePanel
			// 
			BasePanel.ColumnCount = 2;
			BasePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150F));
			BasePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			BasePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
			BasePanel.Controls.Add(panelMenu, 0, 0);
			BasePanel.Controls.Add(panelContents, 1, 0);
			BasePanel.Dock = DockStyle.Fill;
			BasePanel.Location = new Point(0, 0);
			BasePanel.Name = "BasePanel";
			BasePanel.RowCount = 1;
			BasePanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			BasePanel.Size = new Size(866, 598);
			BasePanel.TabIndex = 0;
			// 
			// panelMenu
			// 
			panelMenu.Controls.Add(buttonLogout);
			panelMenu.Controls.Add(menuHistory);
			panelMenu.Controls.Add(menuSettings);
			panelMenu.Dock = DockStyle.Fill;
			panelMenu.Location = new Point(0, 0);
			panelMenu.Margin = new Padding(0);
			panelMenu.Name = "panelMenu";
			panelMenu.Size = new Size(150, 598);
			panelMenu.TabIndex = 0;
			// 
			// buttonLogout
			// 
			buttonLogout.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			buttonLogout.AutoSize = true;
			buttonLogout.Cursor = Cursors.Hand;
			buttonLogout.Font = new Font("メイリオ", 9F, FontStyle.Regular, GraphicsUnit.Point, 128);
			buttonLogout.Location = new Point(14, 566);
			buttonLogout.Name = "buttonLogout";
			buttonLogout.Size = new Size(68, 18);
			buttonLogout.TabIndex = 2;
			buttonLogout.Text = "ログアウト";
			buttonLogout.Click += buttonLogout_Click;
			// 
			// menuHistory
			// 
			menuHistory.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			menuHistory.Cursor = Cursors.Hand;
			menuHistory.Location = new Point(0, 70);
			menuHistory.MenuText = "履歴";
			menuHistory.Name = "menuHistory";
			menuHistory.Selected = false;
			menuHistory.Size = new Size(150, 40);
			menuHistory.TabIndex = 1;
			menuHistory.SelectedChanged += menuHistory_SelectedChanged;
			// 
			// menuSettings
			// 
			menuSettings.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			menuSettings.Cursor = Cursors.Hand;
			menuSettings.Location = new Point(0, 30);
			menuSettings.MenuText = "設定";
			menuSettings.Name = "menuSettings";
			menuSettings.Selected = false;
			menuSettings.Size = new Size(150, 40);
			menuSettings.TabIndex = 0;
			menuSettings.SelectedChanged += menuSettings_SelectedChanged;
			// 
			// panelContents
			// 
			panelContents.BackColor = Color.White;
			panelContents.Controls.Add(contentsSettings);
			panelContents.Controls.Add(contentsHistory);
			panelContents.Dock = DockStyle.Fill;
			panelContents.Location = new Point(150, 0);
			panelContents.Margin = new Padding(0);
			panelContents.Name = "panelContents";
			panelContents.Size = new Size(716, 598);
			panelContents.TabIndex = 1;
			// 
			// contentsSettings
			// 
			contentsSettings.BackColor = Color.White;
			contentsSettings.Location = new Point(38, 160);
			contentsSettings.Name = "contentsSettings";
			contentsSettings.Size = new Size(166, 167);
			contentsSettings.TabIndex = 0;
			// 
			// contentsHistory
			// 
			contentsHistory.BackColor = Color.White;
			contentsHistory.Location = new Point(259, 15);
			contentsHistory.Name = "contentsHistory";
			contentsHistory.Size = new Size(399, 272);
			contentsHistory.TabIndex = 1;
			// 
			// CTRL_Contents
			// 
			AutoScaleDimensions = new SizeF(6F, 12F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(BasePanel);
			Name = "CTRL_Contents";
			Size = new Size(866, 598);
			Load += CTRL_Contents_Load;
			BasePanel.ResumeLayout(false);
			panelMenu.ResumeLayout(false);
			panelMenu.PerformLayout();
			panelContents.ResumeLayout(false);
			ResumeLayout(false);
		}

		#endregion

		private TableLayoutPanel? BasePanel;
		private Panel? panelMenu;
		private CTRL_MenuButton? menuSettings;
		private CTRL_MenuButton? menuHistory;
		private Panel? panelContents;
		private CTRL_Settings? contentsSettings;
		private CTRL_History? contentsHistory;
		private Label? buttonLogout;
	}
}
