/*
 * Turns on visual styles, shows the splash window, then runs the main form until it closes.
 */
using System;
using System.Windows.Forms;

using System.Runtime.CompilerServices;
using System.Resources;


namespace JpgViewer {
    static class Program {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main() {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            SplashScreen.ShowSplash();

            string[] args = System.Environment.GetCommandLineArgs();
            // Index 0 holds the program path, so Length 2 means one argument, and only an exact
            // "/u" enables the update check.
            Application.Run(new Main((args.Length == 2 && args[1] == "/u")));
        }
    }
}
