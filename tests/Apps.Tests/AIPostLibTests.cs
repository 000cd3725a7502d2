using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using AIPostLib;
using AIPostWS;
using Xunit;

namespace Apps.Tests
{
    public class AIPostLibTests
    {
        /// <summary>The port of App.config's "u".</summary>
        public const int PORT = 18080;

        /// <summary>Hosts the stand-in service in this process with one user, u1 / pw.</summary>
        public static ServiceHost Host(out AIPostWSService Service)
        {
            string users = Path.GetTempFileName();
            File.WriteAllText(users, "u1,pw,10,a@example.com,,\n");
            Service = new AIPostWSService(users);
            // The returned host owns the listening port, so each caller wraps it in using.
            return Service.Open(PORT);
        }

        static string NewRoot()
        {
            // A random folder name under the temporary path gives every test its own empty tree,
            // so files from another test can't be queued.
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(root);
            return root;
        }

        static string Receipt(string Root, params string[] Parts)
        {
            // Concat appends the parts after the fixed folders, so Receipt(root, "01_依頼", "a.jpg")
            // gives root/AIポスト/領収書/01_依頼/a.jpg, and Receipt(root) alone gives the receipt folder
            // itself.
            return Path.Combine(new[] { Root, "AIポスト", "領収書" }.Concat(Parts).ToArray());
        }

        [Fact]
        public void ReStartQueuesRequestImagesAndEmptiesWhenOff()
        {
            string root = NewRoot();
            Directory.CreateDirectory(Receipt(root, "01_依頼", "sub"));
            File.Copy(ImageTextTests.MakeJpeg(), Receipt(root, "01_依頼", "sub", "a.jpg"));
            File.WriteAllText(Receipt(root, "01_依頼", "note.txt"), "x");
            var service = new AIPostServiceManage();

            // Starting with both licences scans the request folder at once. sub/a.jpg is queued
            // under its full path, with FilePath relative to 01_依頼. note.txt is left out, so the
            // queue holds exactly one entry.
            service.ReStart(true, root, new List<string> { "LICENSE_RECEIPT", "LICENSE_PASSBOOK" }, false);
            Assert.Equal(Path.Combine("sub", "a.jpg"), service.RequestwaitFile[Receipt(root, "01_依頼", "sub", "a.jpg")].FilePath);
            Assert.Equal("RECEIPT", service.RequestwaitFile.Values.Single().FileType);

            // A file added after the start is found by the watcher, not by a rescan, so the check
            // has to wait for it.
            File.Copy(ImageTextTests.MakeJpeg(), Receipt(root, "01_依頼", "b.jpg"));
            SolLibTests.WaitFor(() => service.RequestwaitFile.ContainsKey(Receipt(root, "01_依頼", "b.jpg")));
            Assert.Equal("b.jpg", service.RequestwaitFile[Receipt(root, "01_依頼", "b.jpg")].FilePath);

            // A folder moved into a request folder is scanned as a whole.
            string batch = Path.Combine(NewRoot(), "batch");
            Directory.CreateDirectory(batch);
            File.Copy(ImageTextTests.MakeJpeg(), Path.Combine(batch, "c.jpg"));
            // Directory.Move needs the target's parent to exist, so this only works because the
            // earlier start, given LICENSE_PASSBOOK, created the 通帳 request folder; files inside
            // the moved folder are then queued under their full paths.
            Directory.Move(batch, Path.Combine(root, "AIポスト", "通帳", "01_依頼", "batch"));
            SolLibTests.WaitFor(() => service.RequestwaitFile.ContainsKey(Path.Combine(root, "AIポスト", "通帳", "01_依頼", "batch", "c.jpg")));

            // Turning the service off clears the whole queue.
            service.ReStart(false, root, new List<string> { "LICENSE_RECEIPT" }, false);
            Assert.Empty(service.RequestwaitFile);
        }

        [Fact]
        public void WithoutALicenceNothingIsWatchedOrSent()
        {
            AIPostWSService stand;
            using (Host(out stand))
            {
                string root = NewRoot();
                new LocalSettings(false).SetAIPost("u1", true, root, "", "");
                var manage = new AIPostManage();

                manage.UpLoad();
                manage.DownLoad();

                // Not even the AIポスト folder is created, and the server's log for u1 stays empty.
                Assert.False(Directory.Exists(Path.Combine(root, "AIポスト")));
                Assert.Empty(stand.Users["u1"].Log);
            }
        }

        [Fact]
        public void UpLoadSendsAndDownLoadFilesTheResult()
        {
            AIPostWSService stand;
            using (Host(out stand))
            {
                // A licence is a purchase; only a test grants one, to the stand-in it hosts.
                stand.Users["u1"].Data.LicenseList.Add("LICENSE_RECEIPT");
                string root = NewRoot();
                var settings = new LocalSettings(false);
                settings.SetAIPost("u1", true, root, "", "");
                var manage = new AIPostManage();
                // Originals and results go under a dated folder named yyyyMMdd from the local
                // clock, e.g. 20261201.
                string date = DateTime.Now.ToString("yyyyMMdd");
                manage.UpLoad();
                // The first call with a licence builds the folder tree before any file is queued.
                Assert.True(Directory.Exists(Receipt(root, "03_Original")));

                string image = ImageTextTests.MakeJpeg();
                File.Copy(image, Receipt(root, "01_依頼", "a.jpg"));
                // UpLoad is repeated until the watcher has queued the file and it has been sent
                // and moved out of 01_依頼 into the dated 03_Original folder.
                SolLibTests.WaitFor(() => { manage.UpLoad(); return !File.Exists(Receipt(root, "01_依頼", "a.jpg")); });
                Assert.True(File.Exists(Receipt(root, "03_Original", date, "a.jpg")));
                Assert.Equal("a.jpg", stand.Users["u1"].Log.Single().FilePath);

                // a.jpg and a(1).jpg already exist in the result folder, so the returned result
                // has to take the next free name, a(2).jpg.
                Directory.CreateDirectory(Receipt(root, "02_解析結果", date));
                File.WriteAllText(Receipt(root, "02_解析結果", date, "a.jpg"), "taken");
                File.WriteAllText(Receipt(root, "02_解析結果", date, "a(1).jpg"), "taken");
                manage.UpLoad();
                manage.UpLoad();
                // A result that can't be written stays on the server for the next call.
                Directory.CreateDirectory(Receipt(root, "02_解析結果", date, "a(2).jpg"));
                manage.DownLoad();
                Assert.Single(stand.Users["u1"].Results);
                Directory.Delete(Receipt(root, "02_解析結果", date, "a(2).jpg"));
                manage.DownLoad();
                // With the blocker gone the same result is written, holding the uploaded image
                // bytes, and the server's entry is removed.
                Assert.Equal(File.ReadAllBytes(image), File.ReadAllBytes(Receipt(root, "02_解析結果", date, "a(2).jpg")));
                Assert.Empty(stand.Users["u1"].Results);

                // A name with parent-folder parts is sent straight to the web service; the
                // download below writes it as x.jpg inside the dated result folder, so only the
                // file name is kept.
                new AIPostWebServiceManage().Upload("u1", "", "", "RECEIPT", "../../../x.jpg", new byte[] { 1, 2 });
                settings.IsReset = true;
                manage.UpLoad();
                settings.IsReset = true;
                manage.UpLoad();
                manage.DownLoad();
                Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(Receipt(root, "02_解析結果", date, "x.jpg")));
            }
        }

        [Fact]
        public void AFileThatCannotBeMovedIsNotSentAndLeavesTheQueue()
        {
            AIPostWSService stand;
            using (Host(out stand))
            {
                stand.Users["u1"].Data.LicenseList.Add("LICENSE_RECEIPT");
                string root = NewRoot();
                Directory.CreateDirectory(Receipt(root, "01_依頼"));
                // 03_Original is made a plain file, so moving the sent image into it can't
                // succeed.
                File.WriteAllText(Receipt(root, "03_Original"), "not a folder");
                File.Copy(ImageTextTests.MakeJpeg(), Receipt(root, "01_依頼", "a.jpg"));
                new LocalSettings(false).SetAIPost("u1", true, root, "", "");
                var manage = new AIPostManage();

                // Because the move fails, nothing is uploaded, the image stays in 01_依頼, and the
                // private _service queue is left empty.
                manage.UpLoad();

                Assert.Empty(stand.Users["u1"].Log);
                Assert.True(File.Exists(Receipt(root, "01_依頼", "a.jpg")));
                Assert.Empty(SolLibTests.Field<AIPostServiceManage>(manage, "_service").RequestwaitFile);
            }
        }

        [Fact]
        public void AccountCallsAnswerFromTheServiceAndMinusOneWhenItIsDown()
        {
            var web = new AIPostWebServiceManage();
            int limit;
            string mail1, mail2, mail3;
            List<string> license;
            Dictionary<string, int> count;
            List<LogRecord> logs;
            AIPostWSService stand;
            using (Host(out stand))
            {
                // Account calls return 1 on success and 0 when user and password don't match;
                // login also hands back limit, mails and licences through out parameters.
                Assert.Equal(1, web.LoginForPass("u1", "pw", "", "", out limit, out mail1, out mail2, out mail3, out license));
                Assert.Equal(10, limit);
                Assert.Equal("a@example.com", mail1);
                Assert.Empty(license);
                Assert.Equal(0, web.LoginForPass("u1", "bad", "", "", out limit, out mail1, out mail2, out mail3, out license));

                Assert.Equal(0, web.ChangePassword("u1", "bad", "new"));
                // From here on the password is new, and every later call uses it.
                Assert.Equal(1, web.ChangePassword("u1", "pw", "new"));
                Assert.Equal(1, web.ChangeLimit("u1", "new", 5, "b@example.com", "", ""));
                web.LoginForPass("u1", "new", "", "", out limit, out mail1, out mail2, out mail3, out license);
                Assert.Equal(new object[] { 5, "b@example.com" }, new object[] { limit, mail1 });

                web.Upload("u1", "", "", "RECEIPT", "r.jpg", new byte[] { 1 });
                web.Upload("u1", "", "", "INVOICE", "i.jpg", new byte[] { 1 });
                web.Upload("u1", "", "", "RECEIPT", "s.jpg", new byte[] { 1 });
                // Moving the third upload, s.jpg, back one month leaves r.jpg and i.jpg in this
                // month. That gives one RECEIPT and one INVOICE, counted under LICENSE_-prefixed
                // keys. Last month then has one receipt and the month before has none.
                stand.Users["u1"].Log[2].AIDate = DateTime.Now.AddMonths(-1);
                Assert.Equal(1, web.CountThisMonth("u1", "new", out count));
                Assert.Equal(new Dictionary<string, int> { { "LICENSE_RECEIPT", 1 }, { "LICENSE_INVOICE", 1 } }, count);
                Assert.Equal(1, web.CountLastMonth("u1", "new", out count));
                Assert.Equal(1, count["LICENSE_RECEIPT"]);
                Assert.Equal(1, web.CountMonthBeforeLast("u1", "new", out count));
                Assert.Empty(count);
                Assert.Equal(1, web.GetLogData("u1", "new", out logs));
                // The log lists uploads in the order they were sent.
                Assert.Equal(new[] { "r.jpg", "i.jpg", "s.jpg" }, logs.Select(l => l.FilePath));
                Assert.Equal(1, web.SendTestMail("u1", "new", "b@example.com"));
            }
            // With the host disposed nothing listens on the port, and every call returns -1
            // instead of throwing.
            Assert.Equal(-1, web.LoginForPass("u1", "new", "", "", out limit, out mail1, out mail2, out mail3, out license));
            Assert.Equal(-1, web.ChangePassword("u1", "new", "x"));
            Assert.Equal(-1, web.ChangeLimit("u1", "new", 1, "", "", ""));
            Assert.Equal(-1, web.CountThisMonth("u1", "new", out count));
            Assert.Equal(-1, web.CountLastMonth("u1", "new", out count));
            Assert.Equal(-1, web.CountMonthBeforeLast("u1", "new", out count));
            Assert.Equal(-1, web.GetLogData("u1", "new", out logs));
            Assert.Equal(-1, web.SendTestMail("u1", "new", "b@example.com"));
        }
    }
}
