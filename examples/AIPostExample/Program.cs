/*
 * Loops without end: each pass uploads and then downloads through one AIPostManage, prints the
 * time and waits.
 */
using System;
using System.Threading;
using AIPostLib;

namespace AIPostExample
{
    /// <summary>
    /// サービス側の処理の例: このコンピューターのAIポスト設定に従い、数秒ごとに依頼画像をアップロードし、結果をダウンロードする。
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            var manage = new AIPostManage();
            while (true)
            {
                manage.UpLoad();
                manage.DownLoad();
                Console.WriteLine("{0:HH:mm:ss} UpLoad / DownLoad", DateTime.Now);
                // There are 3000 ms between passes; the loop has no exit, so it ends only when the
                // process is stopped.
                Thread.Sleep(3000);
            }
        }
    }
}
