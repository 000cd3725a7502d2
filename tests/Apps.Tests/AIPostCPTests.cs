/*
 * Drives the AIPostCP control panel in xUnit tests with no one at the keyboard. Private controls
 * and handlers are reached by reflection through SolLibTests.Field and Click and the local Set.
 * Modal boxes are answered by the timer in Messages. Tests that call the web service run inside
 * AIPostLibTests.Host and sign in as u1. Values saved through LocalSettings outlive each dialog,
 * so later asserts read back what an earlier OK stored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AIPostCP;
using AIPostLib;
using AIPostWS;
using Xunit;

namespace Apps.Tests
{
    public class AIPostCPTests
    {
        /// <summary>
        /// Calls Act; each message box that it opens is closed and its text collected, and each
        /// other modal form is handed to OnForm.
        /// </summary>
        static List<string> Messages(Action Act, Action<Form> OnForm = null)
        {
            var texts = new List<string>();
            // This is the WinForms timer, so Tick runs on this thread's message loop, which
            // includes the modal loop Act's dialog or message box runs. Every 50 ms it inspects
            // whatever is open.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // ToList copies the open-forms collection first, because closing a form inside the
                // loop would change it while it is enumerated.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    // A message box is matched by its type name MessageBoxForm. Its text is taken
                    // from the private field msgbox_text before Close ends its modal loop.
                    if (form.GetType().Name == "MessageBoxForm")
                    {
                        texts.Add(SolLibTests.Field<string>(form, "msgbox_text"));
                        form.Close();
                    }
                    else if (OnForm != null)
                    {
                        // OnForm is called on every tick while the form stays open, so it has to
                        // end the dialog, for example by running an OK handler that sets
                        // DialogResult. Without OnForm, other modal forms are left open.
                        OnForm(form);
                    }
                }
            };
            timer.Start();
            try
            {
                Act();
            }
            finally
            {
                // Stopping in finally keeps the timer from outliving an Act that throws and
                // touching forms in later tests.
                timer.Stop();
            }
            // Texts are in the order the boxes appeared; an empty list means Act showed none.
            return texts;
        }

        /// <summary>
        /// Reads the private instance field Name from Owner. It sets Checked when the field holds a
        /// CheckBox and Text otherwise, so Value must be a bool or a string to match.
        /// </summary>
        static void Set(object Owner, string Name, object Value)
        {
            object control = Owner.GetType().GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Owner);
            control.GetType().GetProperty(control is CheckBox ? "Checked" : "Text").SetValue(control, Value);
        }

        static string NewFolder()
        {
            // A random name under the temp folder gives each call a new, empty directory that
            // already exists.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Under mono a service call made while the WinForms context is current (it is installed
        /// when a control is made) can stall for the binding's whole timeout, so the calls here
        /// run without it.
        /// </summary>
        static void NoFormsContext()
        {
            // Only the calling thread is affected, and creating a control puts the forms context
            // back, so callers clear it again after making controls.
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
        }

        static User SignIn()
        {
            // The context is cleared before Login so that the sign-in call itself runs without it.
            NoFormsContext();
            var user = new User();
            // The hosted service must know u1 with password pw; if it doesn't, the test stops
            // here.
            Assert.True(user.Login("u1", "pw"));
            return user;
        }

        /// <summary>
        /// Two uploads made before the control exists give the history two rows in upload order. A
        /// third upload while it is open shows that reselecting History fetches the log again.
        /// </summary>
        [Fact]
        public void MenuKeepsOneEntrySelectedAndTheHistoryIsReloaded()
        {
            AIPostWSService stand;
            using (AIPostLibTests.Host(out stand))
            {
                var web = new AIPostWebServiceManage();
                // The arguments are the user, two empty identifiers, the type, the file path and a
                // one-byte body; the body only has to be non-null to be accepted.
                web.Upload("u1", "", "", "RECEIPT", "a.jpg", new byte[] { 1 });
                web.Upload("u1", "", "", "INVOICE", "b.jpg", new byte[] { 1 });
                var contents = new CTRL_Contents(SignIn());
                var form = new Form();
                form.Controls.Add(contents);
                form.Show();
                // CTRL_Contents was created after SignIn cleared the context, so it is cleared
                // again before clicks that reach the service.
                NoFormsContext();
                var settings = SolLibTests.Field<CTRL_MenuButton>(contents, "menuSettings");
                var history = SolLibTests.Field<CTRL_MenuButton>(contents, "menuHistory");
                var logs = SolLibTests.Field<ListView>(SolLibTests.Field<CTRL_History>(contents, "contentsHistory"), "listLogs");
                // Settings is the page selected at start, with its content visible.
                Assert.True(settings.Selected && !history.Selected);
                Assert.True(SolLibTests.Field<CTRL_Settings>(contents, "contentsSettings").Visible);

                SolLibTests.Click(history, "labelText_Click");
                Assert.True(history.Selected && !settings.Selected);
                Assert.True(SolLibTests.Field<CTRL_History>(contents, "contentsHistory").Visible);
                Assert.False(SolLibTests.Field<CTRL_Settings>(contents, "contentsSettings").Visible);
                // Sub-item 2 of each log row holds the uploaded file path.
                Assert.Equal(new[] { "a.jpg", "b.jpg" }, logs.Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text));

                web.Upload("u1", "", "", "RECEIPT", "c.jpg", new byte[] { 1 });
                // The test switches away first, since it is reselecting History that reloads it.
                SolLibTests.Click(settings, "labelText_Click");
                Assert.False(history.Selected);
                SolLibTests.Click(history, "labelText_Click");
                // Three rows rather than six means the list is replaced by the fresh log, not
                // added to.
                Assert.Equal(3, logs.Items.Count);
                form.Close();
            }
        }

        [Fact]
        public void LogoutSignsOutAndRaisesCommit()
        {
            AIPostWSService stand;
            using (AIPostLibTests.Host(out stand))
            {
                var user = SignIn();
                var contents = new CTRL_Contents(user);
                int commits = 0;
                contents.Commit += (s, e) => commits++;

                // Logout has to leave UserID empty and raise Commit exactly once.
                SolLibTests.Click(contents, "buttonLogout_Click");

                Assert.Equal(1, commits);
                Assert.Equal(string.Empty, user.UserID);
            }
        }

        [Fact]
        public void DialogShowsTheStoredValuesAndChecksTheInput()
        {
            AIPostWSService stand;
            using (AIPostLibTests.Host(out stand))
            {
                string first = NewFolder();
                // Stores u0 with the service on, a folder and Windows credentials. The dialog
                // opened for u1 must still show all of these.
                new LocalSettings(false).SetAIPost("u0", true, first, @"office\taro", "secret");
                var dialog = new DLG_AIPostSettings(SignIn());
                dialog.Show();
                Assert.True(SolLibTests.Field<CheckBox>(dialog, "checkAIPost").Checked);
                Assert.Equal(first, SolLibTests.Field<TextBox>(dialog, "textAIPost").Text);
                Assert.Equal(@"office\taro", SolLibTests.Field<TextBox>(dialog, "textWinId").Text);
                Assert.Equal("secret", SolLibTests.Field<TextBox>(dialog, "textWinPass").Text);

                Set(dialog, "textAIPost", "");
                // Each invalid input must produce exactly one message and leave the dialog open.
                Assert.Equal(new[] { "AIPostフォルダが選択されていません。" }, Messages(() => SolLibTests.Click(dialog, "buttonOK_Click")));
                Set(dialog, "textAIPost", Path.Combine(first, "missing"));
                // StartsWith is used because more text can follow the fixed start of this message.
                Assert.StartsWith("指定されたフォルダが存在していません。", Messages(() => SolLibTests.Click(dialog, "buttonOK_Click")).Single());
                Set(dialog, "textAIPost", first);
                // An ID with two backslashes is refused, while office\hanako, with one, is
                // accepted below.
                Set(dialog, "textWinId", @"a\b\c");
                Assert.Equal(new[] { "ログインIDが正しくありません。" }, Messages(() => SolLibTests.Click(dialog, "buttonOK_Click")));
                // None shows that none of the three refusals closed the dialog.
                Assert.Equal(DialogResult.None, dialog.DialogResult);

                string second = NewFolder();
                Set(dialog, "checkAIPost", false);
                Set(dialog, "textAIPost", second);
                Set(dialog, "textWinId", @"office\hanako");
                Assert.Empty(Messages(() => SolLibTests.Click(dialog, "buttonOK_Click")));
                Assert.Equal(DialogResult.OK, dialog.DialogResult);
                var stored = new LocalSettings(false);
                // After OK the stored user is the signed-in u1, not u0. The untouched password is
                // kept, and IsReset reads true after this save.
                Assert.Equal(new object[] { "u1", false, second, @"office\hanako", "secret", true }, new object[] { stored.UserID, stored.IsAIService(), stored.GetAIFolder(), stored.WindowsID, stored.WindowsPassword, stored.IsReset });

                var cancelled = new DLG_AIPostSettings(SignIn());
                cancelled.Show();
                Set(cancelled, "textAIPost", first);
                SolLibTests.Field<Button>(cancelled, "buttonCancel").PerformClick();
                Assert.Equal(DialogResult.Cancel, cancelled.DialogResult);
                // Cancel writes nothing, so the folder is still the one the earlier OK saved.
                Assert.Equal(second, new LocalSettings(false).GetAIFolder());

                // Turning the service off needs no folder.
                var off = new DLG_AIPostSettings(SignIn());
                off.Show();
                Set(off, "checkAIPost", false);
                Set(off, "textAIPost", "");
                Assert.Empty(Messages(() => SolLibTests.Click(off, "buttonOK_Click")));
                Assert.Equal(DialogResult.OK, off.DialogResult);
                // An empty folder is stored, and no AIポスト folder is created in the working
                // directory.
                Assert.Equal("", new LocalSettings(false).GetAIFolder());
                Assert.False(Directory.Exists("AIポスト"));
            }
        }

        [Fact]
        public void BrowsingKeepsALocalPathAndFlagsASymbolicLink()
        {
            string folder = NewFolder();
            string link = folder + "-link";
            // Makes a symbolic link beside the new folder with ln -s and waits for it, so the test
            // needs the ln command.
            Process.Start("ln", string.Format("-s \"{0}\" \"{1}\"", folder, link)).WaitForExit();
            Directory.CreateDirectory(Path.Combine(folder, "inner"));
            var dialog = new DLG_AIPostSettings(new User());

            // LocalToUNC is private, so it is invoked by reflection with the path and 2048; a
            // local folder comes back unchanged.
            Assert.Equal(folder, typeof(DLG_AIPostSettings).GetMethod("LocalToUNC", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { folder, 2048 }));
            Assert.False(dialog.IsMountFolder(folder));
            // A path reached through the link counts as a mount folder, while the real folder does
            // not.
            Assert.True(dialog.IsMountFolder(Path.Combine(link, "inner")));
        }

        [Fact]
        public void SettingsPageShowsTheNewValuesAfterOK()
        {
            string folder = NewFolder();
            // The service starts off, so a label that later says it is on proves the page re-read
            // the settings after OK.
            new LocalSettings(false).SetAIPost("u0", false, NewFolder(), "", "");
            var page = new CTRL_Settings();
            var form = new Form();
            form.Controls.Add(page);
            form.Show();
            // No host is opened here; the page is initialised with a user that never signed in.
            page.Initialize(new User());
            Assert.Contains("利用しない", SolLibTests.Field<Label>(page, "labelAIPost").Text);

            // The settings button opens the dialog modally. OnForm fills it in and runs its OK
            // handler, which ends the dialog so the button handler can go on to refresh the page.
            Messages(() => SolLibTests.Click(page, "buttonSettings_Click"), dialog =>
            {
                Set(dialog, "checkAIPost", true);
                Set(dialog, "textAIPost", folder);
                SolLibTests.Click(dialog, "buttonOK_Click");
            });

            Assert.Contains("利用する", SolLibTests.Field<Label>(page, "labelAIPost").Text);
            // Only the end of the folder label is checked; any text before the path is free.
            Assert.EndsWith(folder, SolLibTests.Field<Label>(page, "labelFolder").Text);
            form.Close();
        }
    }
}
