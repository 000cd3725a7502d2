/*
 * Signs in with the two command-line arguments. Only if that works does it run a window filled by
 * CTRL_Contents for that user; the window closes when the control raises Commit.
 */
using System;
using System.Windows.Forms;
using AIPostCP;

namespace AIPostCPExample
{
    /// <summary>
    /// コントロールパネルの例: コマンドラインのユーザIDとパスワードでログインし、CTRL_Contents を表示する。使い方: AIPostCPExample.exe ユーザID パスワード
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            var user = new User();
            // The count check runs first, so args is read only when exactly two were given; any
            // other count gets the same message as a failed login.
            if (args.Length != 2 || !user.Login(args[0], args[1]))
            {
                MessageBox.Show("ログインできませんでした。", "AIポスト");
                return;
            }
            var form = new Form { Text = "AIポスト", ClientSize = new System.Drawing.Size(866, 598) };
            var contents = new CTRL_Contents(user) { Dock = DockStyle.Fill };
            contents.Commit += (s, e) => form.Close();
            form.Controls.Add(contents);
            Application.Run(form);
        }
    }
}
