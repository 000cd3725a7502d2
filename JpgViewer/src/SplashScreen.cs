/*
 * Shows a borderless, centered window with the splash image while startup work runs, and closes it
 * on the first idle of the message loop.
 */
using System;
using System.Windows.Forms;

namespace JpgViewer {
    public class SplashScreen : Form {
        private static SplashScreen _form;
        public static SplashScreen Form { get { return _form; } }

        private System.ComponentModel.IContainer components = null;

        public SplashScreen() {
            this.InitializeComponent();
        }

        /// <summary>
        /// リソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public static void ShowSplash() {
            if (_form == null) {
                // The null check prevents a second window. The first idle normally comes once
                // Application.Run starts, after Main is constructed, so the splash covers that
                // construction.
                Application.Idle += new EventHandler(Application_Idle);
                _form = new SplashScreen();
                _form.Show();
            }
        }

        private static void Application_Idle(object sender, EventArgs e) {
            if (_form != null && !_form.IsDisposed) {
                // The handler removes itself so it runs only once. Clearing _form lets a later
                // ShowSplash open a fresh window.
                _form.Close();
            }
            _form = null;
            Application.Idle -= new EventHandler(Application_Idle);
        }

        #region コンポーネント デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            this.SuspendLayout();

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = global::JpgViewer.Properties.Resources.splash;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.ClientSize = new System.Drawing.Size(480, 600);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SplashScreen";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SplashScreen";

            this.ResumeLayout(false);
        }
        #endregion
    }
}
