/*
 * Follows a note through one JPEG. It prints the file length before AddText, after AddText and
 * after ClearText, and prints the text ReadText returns in between.
 */
using System;
using System.IO;
using ImageTextLib;

namespace ImageTextExample
{
    /// <summary>
    /// JPEGの後ろにメモを付け、読み戻し、消す例。使い方: ImageTextExample.exe 画像.jpg テキスト
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            var text = new imagetext();
            Console.WriteLine("length before: {0}", new FileInfo(args[0]).Length);
            text.AddText(args[0], args[1]);
            Console.WriteLine("length with note: {0}", new FileInfo(args[0]).Length);
            Console.WriteLine("note: {0}", text.ReadText(args[0]));
            // ClearText comes after ReadText, so the note is read back before it is removed.
            text.ClearText(args[0]);
            Console.WriteLine("length after: {0}", new FileInfo(args[0]).Length);
        }
    }
}
