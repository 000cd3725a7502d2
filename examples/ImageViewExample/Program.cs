/*
 * Opens a form holding one docked ImageView and gives it all command-line arguments as its image
 * list.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using SolLib.Control;

namespace ImageViewExample
{
    /// <summary>
    /// コマンドラインで渡したJPEGをImageViewで表示する例。戻る・次へで順に切り替わる。
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            var form = new Form { Text = "ImageViewExample", Width = 400, Height = 480 };
            var view = new ImageView { Dock = DockStyle.Fill };
            form.Controls.Add(view);
            // The list is handed over in Shown, so the view gets it only once the form is on
            // screen inside Application.Run.
            form.Shown += (s, e) => view.SetImageList(args.ToList());
            Application.Run(form);
        }
    }
}
