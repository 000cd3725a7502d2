/*
 * Lets the user turn the AI posting service on or off for this computer, pick its shared folder
 * and give an optional network login. Load copies the current values from the User passed to the
 * constructor into the controls. The browse button converts the chosen folder to a network path
 * with LocalToUNC and asks for confirmation when IsMountFolder finds a reparse point along the
 * path. The OK button checks the inputs and passes them to User.SetAIPost, closing with OK only if
 * that call does not throw; Cancel closes without saving.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AIPostCP
{
    public class DLG_AIPostSettings : Form
    {
        public DLG_AIPostSettings(User user)
        {
            this.InitializeComponent();
            this._user = user;
        }

        private void DLG_AIPostSettings_Load(object sender, EventArgs e)
        {
            // Giving focus to the icon means no text box starts focused with its text selected
            // when the dialog opens.
            this.ActiveControl = this.pictureIcon;
            this.checkAIPost.Checked = this._user.IsAIService;
            this.textAIPost.Text = this._user.AIPostFolder;
            this.textWinId.Text = this._user.WindowsID;
            this.textWinPass.Text = this._user.WindowsPassword;
        }

        private void buttonAIPostBrowse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
            if (folderBrowserDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // A folder on a mapped drive, such as Z:\posts, becomes its \\host\share\posts form;
            // local paths come back unchanged.
            string path = this.LocalToUNC(folderBrowserDialog.SelectedPath, 2048);
            if (this.IsMountFolder(path))
            {
                // Cancel keeps the previous folder text.
                if (MessageBox.Show("選択したパスにはマウントされたフォルダが含まれています。\r\nAIポストが正しく動作しない可能性があります。それでも設定しますか？", "SPRAI AIポスト設定", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) != DialogResult.OK)
                {
                    return;
                }
            }
            this.textAIPost.Text = path;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (this.checkAIPost.Checked && string.IsNullOrEmpty(this.textAIPost.Text))
            {
                MessageBox.Show("AIPostフォルダが選択されていません。", "SPRAI AIポスト設定", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // Like the check above, this runs only when the checkbox is ticked, so the service can
            // be turned off whatever the folder field holds.
            if (this.checkAIPost.Checked && !Directory.Exists(this.textAIPost.Text))
            {
                MessageBox.Show("指定されたフォルダが存在していません。存在するフォルダを選択してください。", "SPRAI AIポスト設定", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (!string.IsNullOrEmpty(this.textWinId.Text))
            {
                string[] idParts = this.textWinId.Text.Split('\\');
                if (idParts.Length > 2)
                {
                    MessageBox.Show("ログインIDが正しくありません。", "SPRAI AIポスト設定", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
            }
            try
            {
                this._user.SetAIPost(this.checkAIPost.Checked, this.textAIPost.Text, this.textWinId.Text, this.textWinPass.Text);
            }
            catch
            {
                // The dialog stays open, so the user can correct the folder or login and press OK
                // again.
                MessageBox.Show("指定されたフォルダへの設定に失敗しました。フォルダへのアクセス権限が確認してください。", "SPRAI AIポスト設定", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // Setting DialogResult closes the modal dialog, and the caller sees OK.
            base.DialogResult = DialogResult.OK;
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool LogonUser(string pszUsername, string pszDomain, string pszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Returns null if the buffer cannot be allocated or the call throws. Returns the input
        /// unchanged when WNetGetUniversalNameA reports an error, for example for a path that is
        /// not on a network drive.
        /// </summary>
        private string LocalToUNC(string localPath, int maxLen = 2048)
        {
            IntPtr buffer;
            try
            {
                buffer = Marshal.AllocHGlobal(maxLen);
            }
            catch (OutOfMemoryException)
            {
                return null;
            }
            try
            {
                // Info level 1 fills the buffer with a UNIVERSAL_NAME_INFO structure; its first
                // field is a pointer to the UNC string, held in the same buffer, which is why it
                // is read with ReadIntPtr.
                if (WNetGetUniversalNameA(localPath, 1, buffer, ref maxLen) != 0)
                {
                    return localPath;
                }
                return Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(buffer));
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                // The string is copied out before this runs, so freeing the buffer here is fine.
                Marshal.FreeHGlobal(buffer);
            }
        }

        [DllImport("mpr.dll")]
        private static extern int WNetGetUniversalNameA(string lpLocalPath, int dwInfoLevel, IntPtr lpBuffer, ref int lpBufferSize);

        /// <summary>
        /// Walks every ancestor of the path from the root down and returns true at the first
        /// existing directory marked as a reparse point, such as a junction, symbolic link or
        /// mounted volume.
        /// </summary>
        public bool IsMountFolder(string FolderPath)
        {
            string[] parts = FolderPath.TrimEnd(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);
            string folder = "";
            foreach (string part in parts)
            {
                // For C:\data\x this builds C:\, C:\data\ and C:\data\x\ in turn.
                folder = folder + part + Path.DirectorySeparatorChar;
                // A UNC path such as \\host\share splits with two empty leading parts, giving the
                // prefixes "\" and "\\", which are not directories and are skipped.
                if (folder != "\\" && folder != "\\\\")
                {
                    if (Directory.Exists(folder))
                    {
                        DirectoryInfo directoryInfo = new DirectoryInfo(folder);
                        if ((directoryInfo.Attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.checkAIPost = new CheckBox();
            this.buttonCancel = new Button();
            this.buttonOK = new Button();
            this.label1 = new Label();
            this.textAIPost = new TextBox();
            this.buttonAIPostBrowse = new Button();
            this.label2 = new Label();
            this.pictureIcon = new PictureBox();
            this.groupBox1 = new GroupBox();
            this.label5 = new Label();
            this.textWinPass = new TextBox();
            this.textWinId = new TextBox();
            this.label4 = new Label();
            this.label3 = new Label();
            ((ISupportInitialize)this.pictureIcon).BeginInit();
            this.groupBox1.SuspendLayout();
            base.SuspendLayout();
            this.checkAIPost.AutoSize = true;
            this.checkAIPost.Font = new Font("メイリオ", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 128);
            this.checkAIPost.Location = new Point(63, 58);
            this.checkAIPost.Name = "checkAIPost";
            this.checkAIPost.Size = new Size(276, 24);
            this.checkAIPost.TabIndex = 1;
            this.checkAIPost.Text = "このコンピューターでAIポストを利用する";
            this.checkAIPost.UseVisualStyleBackColor = true;
            this.buttonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Font = new Font("メイリオ", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 128);
            this.buttonCancel.Location = new Point(472, 285);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(100, 27);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "キャンセル";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonOK.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.buttonOK.Font = new Font("メイリオ", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 128);
            this.buttonOK.Location = new Point(366, 285);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(100, 27);
            this.buttonOK.TabIndex = 6;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.label1.AutoSize = true;
            this.label1.Font = new Font("メイリオ", 9f, FontStyle.Regular, GraphicsUnit.Point, 128);
            this.label1.Location = new Point(87, 87);
            this.label1.Name = "label1";
            this.label1.Size = new Size(105, 18);
            this.label1.TabIndex = 2;
            this.label1.Text = "AIポストフォルダ";
            this.textAIPost.Font = new Font("メイリオ", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 128);
            this.textAIPost.Location = new Point(90, 108);
            this.textAIPost.Name = "textAIPost";
            this.textAIPost.Size = new Size(400, 27);
            this.textAIPost.TabIndex = 3;
            this.buttonAIPostBrowse.Font = new Font("メイリオ", 9f, FontStyle.Regular, GraphicsUnit.Point, 128);
            this.buttonAIPostBrowse.Location = new Point(496, 108);
            this.buttonAIPostBrowse.Name = "buttonAIPostBrowse";
            this.buttonAIPostBrowse.Size = new Size(75, 27);
            this.buttonAIPostBrowse.TabIndex = 4;
            this.buttonAIPostBrowse.Text = "参照";
            this.buttonAIPostBrowse.UseVisualStyleBackColor = true;
            this.buttonAIPostBrowse.Click += new EventHandler(this.buttonAIPostBrowse_Click);
            this.label2.AutoSize = true;
            this.label2.Font = new Font("メイリオ", 9f, FontStyle.Regular, GraphicsUnit.Point, 128);
            this.label2.Location = new Point(52, 13);
            this.label2.Name = "label2";
            this.label2.Size = new Size(332, 36);
            this.label2.TabIndex = 0;
            this.label2.Text = "AIポストの設定を行います。\r\n※当設定は、複数のコンピューターで行わないでください。";
            this.pictureIcon.Image = Properties.Resources.info;
            this.pictureIcon.Location = new Point(14, 14);
            this.pictureIcon.Name = "pictureIcon";
            this.pictureIcon.Size = new Size(32, 32);
            this.pictureIcon.SizeMode = PictureBoxSizeMode.AutoSize;
            this.pictureIcon.TabIndex = 15;
            this.pictureIcon.TabStop = false;
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.textWinPass);
            this.groupBox1.Controls.Add(this.textWinId);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Font = new Font("メイリオ", 9f, FontStyle.Regular, GraphicsUnit.Point, 128);
            this.groupBox1.Location = new Point(90, 147);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(482, 124);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "ネットワークのフォルダを設定する場合";
            this.label5.AutoSize = true;
            this.label5.Location = new Point(9, 24);
            this.label5.Name = "label5";
            this.label5.Size = new Size(380, 18);
            this.label5.TabIndex = 0;
            this.label5.Text = "設定したフォルダにアクセスできるアカウントを設定してください。";
            this.textWinPass.Location = new Point(92, 82);
            this.textWinPass.Name = "textWinPass";
            this.textWinPass.Size = new Size(300, 25);
            this.textWinPass.TabIndex = 4;
            this.textWinPass.UseSystemPasswordChar = true;
            this.textWinId.Location = new Point(92, 48);
            this.textWinId.Name = "textWinId";
            this.textWinId.Size = new Size(300, 25);
            this.textWinId.TabIndex = 2;
            this.label4.AutoSize = true;
            this.label4.Location = new Point(18, 85);
            this.label4.Name = "label4";
            this.label4.Size = new Size(68, 18);
            this.label4.TabIndex = 3;
            this.label4.Text = "パスワード";
            this.label3.AutoSize = true;
            this.label3.Location = new Point(16, 51);
            this.label3.Name = "label3";
            this.label3.Size = new Size(70, 18);
            this.label3.TabIndex = 1;
            this.label3.Text = "ログインID";
            base.AcceptButton = this.buttonOK;
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.buttonCancel;
            base.ClientSize = new Size(584, 324);
            base.Controls.Add(this.groupBox1);
            base.Controls.Add(this.pictureIcon);
            base.Controls.Add(this.buttonAIPostBrowse);
            base.Controls.Add(this.textAIPost);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.buttonCancel);
            base.Controls.Add(this.buttonOK);
            base.Controls.Add(this.checkAIPost);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "DLG_AIPostSettings";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "AIポスト設定";
            base.Load += new EventHandler(this.DLG_AIPostSettings_Load);
            ((ISupportInitialize)this.pictureIcon).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Supplies the values shown at load and receives the saved settings on OK.
        /// </summary>
        private User _user;

        private IContainer components;

        private CheckBox checkAIPost;

        private Button buttonCancel;

        private Button buttonOK;

        private Label label1;

        private TextBox textAIPost;

        private Button buttonAIPostBrowse;

        private Label label2;

        private PictureBox pictureIcon;

        private GroupBox groupBox1;

        private TextBox textWinPass;

        private TextBox textWinId;

        private Label label4;

        private Label label3;

        private Label label5;
    }
}
