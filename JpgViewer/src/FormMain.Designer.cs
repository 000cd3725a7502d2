namespace JpgViewer {
    partial class Main {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        private void InitializeComponent() {
            this.toolMain = new System.Windows.Forms.ToolStrip();
            this.toolOpen = new System.Windows.Forms.ToolStripButton();
            this.toolConvert = new System.Windows.Forms.ToolStripButton();
            this.toolBatchUpdate = new System.Windows.Forms.ToolStripButton();
            this.toolCheck = new System.Windows.Forms.ToolStripButton();
            this.toolBgChange = new System.Windows.Forms.ToolStripButton();
            this.toolPlugins = new System.Windows.Forms.ToolStripDropDownButton();
            this.splitMain = new System.Windows.Forms.SplitContainer();
            this.listJournal = new System.Windows.Forms.ListView();
            this.columnFile = new System.Windows.Forms.ColumnHeader();
            this.columnDate = new System.Windows.Forms.ColumnHeader();
            this.columnAmount = new System.Windows.Forms.ColumnHeader();
            this.columnCompany = new System.Windows.Forms.ColumnHeader();
            this.columnSummary = new System.Windows.Forms.ColumnHeader();
            this.columnDebit = new System.Windows.Forms.ColumnHeader();
            this.columnCredit = new System.Windows.Forms.ColumnHeader();
            this.imageView = new SolLib.Control.ImageView();
            this.toolMain.SuspendLayout();
            this.splitMain.Panel1.SuspendLayout();
            this.splitMain.Panel2.SuspendLayout();
            this.splitMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolMain
            // 
            this.toolMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolOpen,
            this.toolConvert,
            this.toolBatchUpdate,
            this.toolCheck,
            this.toolBgChange,
            this.toolPlugins});
            this.toolMain.Name = "toolMain";
            this.toolMain.TabIndex = 0;
            // 
            // toolOpen
            // 
            this.toolOpen.Image = global::JpgViewer.Properties.Resources.tool_search;
            this.toolOpen.Name = "toolOpen";
            this.toolOpen.Text = "開く";
            this.toolOpen.Click += new System.EventHandler(this.toolOpen_Click);
            // 
            // toolConvert
            // 
            this.toolConvert.Image = global::JpgViewer.Properties.Resources.tool_convert;
            this.toolConvert.Name = "toolConvert";
            this.toolConvert.Text = "変換";
            this.toolConvert.Click += new System.EventHandler(this.toolConvert_Click);
            // 
            // toolBatchUpdate
            // 
            this.toolBatchUpdate.Image = global::JpgViewer.Properties.Resources.tool_batchupdate;
            this.toolBatchUpdate.Name = "toolBatchUpdate";
            this.toolBatchUpdate.Text = "一括更新";
            this.toolBatchUpdate.Click += new System.EventHandler(this.toolBatchUpdate_Click);
            // 
            // toolCheck
            // 
            this.toolCheck.Image = global::JpgViewer.Properties.Resources.tool_check;
            this.toolCheck.Name = "toolCheck";
            this.toolCheck.Text = "入力チェック";
            this.toolCheck.Click += new System.EventHandler(this.toolCheck_Click);
            // 
            // toolBgChange
            // 
            this.toolBgChange.CheckOnClick = true;
            this.toolBgChange.Image = global::JpgViewer.Properties.Resources.tool_screen01;
            this.toolBgChange.Name = "toolBgChange";
            this.toolBgChange.Text = "変換時に背景色を変える";
            this.toolBgChange.CheckedChanged += new System.EventHandler(this.toolBgChange_CheckedChanged);
            // 
            // toolPlugins
            // 
            this.toolPlugins.Image = global::JpgViewer.Properties.Resources.tool_edit;
            this.toolPlugins.Name = "toolPlugins";
            this.toolPlugins.Text = "プラグイン";
            // 
            // splitMain
            // 
            this.splitMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitMain.Name = "splitMain";
            this.splitMain.Panel1.Controls.Add(this.listJournal);
            this.splitMain.Panel2.Controls.Add(this.imageView);
            this.splitMain.Size = new System.Drawing.Size(900, 535);
            this.splitMain.SplitterDistance = 560;
            this.splitMain.TabIndex = 1;
            // 
            // listJournal
            // 
            this.listJournal.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnFile,
            this.columnDate,
            this.columnAmount,
            this.columnCompany,
            this.columnSummary,
            this.columnDebit,
            this.columnCredit});
            this.listJournal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listJournal.FullRowSelect = true;
            this.listJournal.HideSelection = false;
            this.listJournal.MultiSelect = false;
            this.listJournal.Name = "listJournal";
            this.listJournal.TabIndex = 0;
            this.listJournal.View = System.Windows.Forms.View.Details;
            this.listJournal.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listJournal_ColumnClick);
            this.listJournal.SelectedIndexChanged += new System.EventHandler(this.listJournal_SelectedIndexChanged);
            // 
            // columns
            // 
            this.columnFile.Text = "ファイル名";
            this.columnFile.Width = 120;
            this.columnDate.Text = "日付";
            this.columnDate.Width = 80;
            this.columnAmount.Text = "金額";
            this.columnAmount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnAmount.Width = 70;
            this.columnCompany.Text = "取引先";
            this.columnCompany.Width = 100;
            this.columnSummary.Text = "摘要";
            this.columnSummary.Width = 100;
            this.columnDebit.Text = "借方科目";
            this.columnDebit.Width = 70;
            this.columnCredit.Text = "貸方科目";
            this.columnCredit.Width = 70;
            // 
            // imageView
            // 
            this.imageView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.imageView.Name = "imageView";
            this.imageView.TabIndex = 0;
            // 
            // Main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(900, 560);
            this.Controls.Add(this.splitMain);
            this.Controls.Add(this.toolMain);
            this.Name = "Main";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "JpgViewer";
            this.Shown += new System.EventHandler(this.Main_Shown);
            this.toolMain.ResumeLayout(false);
            this.toolMain.PerformLayout();
            this.splitMain.Panel1.ResumeLayout(false);
            this.splitMain.Panel2.ResumeLayout(false);
            this.splitMain.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.ToolStrip toolMain;
        private System.Windows.Forms.ToolStripButton toolOpen;
        private System.Windows.Forms.ToolStripButton toolConvert;
        private System.Windows.Forms.ToolStripButton toolBatchUpdate;
        private System.Windows.Forms.ToolStripButton toolCheck;
        private System.Windows.Forms.ToolStripButton toolBgChange;
        private System.Windows.Forms.ToolStripDropDownButton toolPlugins;
        private System.Windows.Forms.SplitContainer splitMain;
        private System.Windows.Forms.ListView listJournal;
        private System.Windows.Forms.ColumnHeader columnFile;
        private System.Windows.Forms.ColumnHeader columnDate;
        private System.Windows.Forms.ColumnHeader columnAmount;
        private System.Windows.Forms.ColumnHeader columnCompany;
        private System.Windows.Forms.ColumnHeader columnSummary;
        private System.Windows.Forms.ColumnHeader columnDebit;
        private System.Windows.Forms.ColumnHeader columnCredit;
        private SolLib.Control.ImageView imageView;
    }
}
