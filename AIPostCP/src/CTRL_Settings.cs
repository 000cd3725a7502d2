/*
 * The settings page: shows whether AI post is on for this computer and its folder, with a button
 * that opens DLG_AIPostSettings for the user and shows the new values after OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AIPostCP
{
	public class CTRL_Settings : UserControl
	{
		private User? _UserData;

		public CTRL_Settings()
		{
			InitializeComponent();
		}

		/// <summary>
		/// This must be given a non-null user before the page is shown or its button clicked,
		/// because ShowValues and the dialog both dereference it.
		/// </summary>
		public void Initialize(User? UserData)
		{
			_UserData = UserData;
			// The labels get their text here first. After that they are refreshed only when the
			// dialog closes with OK.
			ShowValues();
		}

		private void ShowValues()
		{
			labelAIPost!.Text = _UserData!.IsAIService ? "このコンピューターでAIポストを利用する" : "このコンピューターでAIポストを利用しない";
			labelFolder!.Text = "AIポストフォルダ: " + _UserData.AIPostFolder;
		}

		private void buttonSettings_Click(object? sender, EventArgs e)
		{
			using(DLG_AIPostSettings dlg = new DLG_AIPostSettings(_UserData!))
			{
				// Cancel or any other result keeps the labels as they were.
				if(dlg.ShowDialog(this) == DialogResult.OK)
				{
					ShowValues();
				}
			}
		}

		private void InitializeComponent()
		{
			labelAIPost = new Label();
			labelFolder = new Label();
			buttonSettings = new Button();
			SuspendLayout();
			// 
			// labelAIPost
			// 
			labelAIPost.AutoSize = true;
			labelAIPost.Font = new Font("メイリオ", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 128);
			labelAIPost.Location = new Point(20, 20);
			labelAIPost.Name = "labelAIPost";
			// 
			// labelFolder
			// 
			labelFolder.AutoSize = true;
			labelFolder.Font = new Font("メイリオ", 9F, FontStyle.Regular, GraphicsUnit.Point, 128);
			labelFolder.Location = new Point(20, 50);
			labelFolder.Name = "labelFolder";
			// 
			// buttonSettings
			// 
			buttonSettings.Font = new Font("メイリオ", 9F, FontStyle.Regular, GraphicsUnit.Point, 128);
			buttonSettings.Location = new Point(20, 80);
			buttonSettings.Name = "buttonSettings";
			buttonSettings.Size = new Size(120, 27);
			buttonSettings.Text = "設定の変更";
			buttonSettings.UseVisualStyleBackColor = true;
			buttonSettings.Click += buttonSettings_Click;
			// 
			// CTRL_Settings
			// 
			Controls.Add(labelAIPost);
			Controls.Add(labelFolder);
			Controls.Add(buttonSettings);
			Name = "CTRL_Settings";
			ResumeLayout(false);
			PerformLayout();
		}

		private Label? labelAIPost;
		private Label? labelFolder;
		private Button? buttonSettings;
	}
}
