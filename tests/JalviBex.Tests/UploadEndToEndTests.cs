/*
 * Runs whole uploads through the windows against the shared gated and refused test sites, clicking
 * buttons and grid cells through the Ui helpers. It then polls labels, the state lists and the
 * registry resume data until the expected status appears. Each test starts with no resume data or
 * history and a fresh summary window. On dispose it closes every open form and deletes the resume
 * data and the files it made. The tests cover completion, queueing behind a running upload,
 * pausing and resuming, stored credentials, closing mid-transfer, cancelling, error texts and a
 * checksum failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MimeTro.Tests;
using Microsoft.Win32;
using Xunit;

namespace JalviBex.Tests
{
    /// <summary>
    /// The client's transfer jobs end to end: SummaryForm → Default → UploadClient → proxy →
    /// the hosted service, both behind their licence gates.
    /// </summary>
    [Collection("Sites")]
    public class UploadEndToEndTests : IDisposable
    {
        const string Resume = @"Software\Blade\TransferServices";
        readonly Sites _sites;
        /// <summary>
        /// Every file MakeFile creates is removed on dispose, including the moved copy that a test
        /// adds.
        /// </summary>
        readonly List<string> _files = new List<string>();
        SummaryForm _summary;

        public UploadEndToEndTests(Sites sites)
        {
            _sites = sites;
            // The constructor wipes resume data and history before opening the summary, so
            // StateMachine starts with empty lists.
            Registry.CurrentUser.DeleteSubKeyTree(Resume, false);
            File.Delete(Path.Combine(Application.UserAppDataPath, "HistoryDataSet.xml"));
            _summary = Open();
        }

        public void Dispose()
        {
            // Copying to a list first keeps the loop off the live collection, which disposing
            // forms changes.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) form.Dispose();
            Registry.CurrentUser.DeleteSubKeyTree(Resume, false);
            foreach (string file in _files) File.Delete(file);
        }

        /// <summary>Starts the summary window as Program does, behind the gate; it opens no
        /// dialog, such as an error, on the way.</summary>
        static SummaryForm Open()
        {
            // Sets the client assembly's licence state to Enterprise so the summary opens past its
            // gate.
            Ui.SetLicenceState(typeof(SummaryForm).Assembly, "JalviBex.BrivoLix", "Enterprise");
            SummaryForm summary = new SummaryForm();
            var dialogs = new List<Form>();
            // Any dialog shown while opening is answered OK and recorded, and the assertion below
            // requires that there were none.
            Ui.Answer(summary.Show, (dialog, text) => { dialogs.Add(dialog); return DialogResult.OK; });
            Assert.Empty(dialogs);
            return summary;
        }

        string MakeFile(int length)
        {
            string file = Path.Combine(Path.GetTempPath(), "upload-" + Guid.NewGuid().ToString("N") + ".bin");
            byte[] bytes = new byte[length];
            // Seeding by length makes files of the same size hold the same bytes.
            new Random(length).NextBytes(bytes);
            File.WriteAllBytes(file, bytes);
            _files.Add(file);
            return file;
        }

        List<Default> Windows
        {
            // The summary window's private list of transfer windows; StartUpload takes the one
            // just opened as the last.
            get { return (List<Default>)Ui.Get(_summary, "OpenForms"); }
        }

        /// <summary>New Upload, the file and the server picked, then Upload.</summary>
        Default StartUpload(string file, string server, bool crcCheck, Action<Default> before = null)
        {
            // Clicking New Upload adds a transfer window; the optional hook runs on it before any
            // field is filled, which the credentials test uses to authenticate first.
            Ui.Call(_summary, "NewUploadLinkLabel_LinkClicked", null, null);
            Default form = Windows.Last();
            if (before != null) before(form);
            ((OpenFileDialog)Ui.Get(form, "FileToUploadDialog")).FileName = file;
            Ui.Control(form, "FilePathTextBox").Text = file;
            Ui.Control(form, "UploadURLTextBox").Text = server;
            ((CheckBox)Ui.Control(form, "CRCCheckBox")).Checked = crcCheck;
            Ui.Click(form, "UploadButton");
            return form;
        }

        static string Status(Default form)
        {
            return Ui.Text(form, "UploadIDLabel");
        }

        static List<string> Record(Control label)
        {
            var texts = new List<string>();
            // Adds a text only when it differs from the last one kept, so repeated updates with
            // the same text count once; texts set before the handler is attached are not seen.
            label.TextChanged += (s, e) => { if (texts.Count == 0 || texts.Last() != label.Text) texts.Add(label.Text); };
            return texts;
        }

        byte[] Uploaded(string file)
        {
            return File.ReadAllBytes(Path.Combine(_sites.Gated.Uploads, Path.GetFileName(file)));
        }

        [Fact]
        public void UploadCompletesAndMovesToCompleted()
        {
            string file = MakeFile(3 * 1024 * 1024 + 777);
            Default form = StartUpload(file, _sites.Gated.Url, true);
            // Recording starts only after Upload is clicked, so the status assertions below need
            // those texts to be set after the click returns.
            var states = Record(Ui.Control(form, "UploadIDLabel"));
            var progress = Record(Ui.Control(form, "UploadedLabel"));
            string id = form.UploadID;

            Assert.True(Ui.WaitFor(() => Status(form) == "Transfer Completed"), Status(form));
            Assert.Contains("Initializing transfer.", states);
            Assert.Contains("In Progress...", states);
            Assert.Contains(progress, text => text.StartsWith("Transfered ") && text.Contains("Time remaining:"));
            Assert.Equal(File.ReadAllBytes(file), Uploaded(file));
            // A finished upload leaves the current list, gains a recent completion time in history
            // and loses its resume key.
            Assert.Equal(0, StateMachine.CurrentDataSet.Uploads.Rows.Count);
            var done = (UploadListDataSet.UploadsRow)StateMachine.HistoryDataSet.Uploads.Rows[0];
            Assert.Equal(id, done.UploadID);
            Assert.True(done.CompletionTime > DateTime.Now.AddMinutes(-1));
            Assert.Null(Registry.CurrentUser.OpenSubKey(Resume + @"\" + id));
        }
    
        static long SentBytes(Default form)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Resume + @"\" + form.UploadID))
                return key == null ? 0 : long.Parse(key.GetValue("CompletedBytes").ToString());
        }

        /// <summary>Waits until the running upload has sent more than the bytes given.</summary>
        static void WaitForSomeBytes(Default form, long than = 0)
        {
            // Also requiring the InProgress state means bytes left over from before a pause do not
            // satisfy the wait.
            Assert.True(Ui.WaitFor(() => form.CurrentState == FormState.InProgress && SentBytes(form) > than), Status(form));
        }

        /// <summary>Pauses the upload with the window's button once it has sent some bytes.</summary>
        static void PauseMidway(Default form)
        {
            WaitForSomeBytes(form);
            Ui.Click(form, "PauseUploadButton");
            Assert.True(Ui.WaitFor(() => Status(form) == "Transfer Paused"), Status(form));
        }

        /// <summary>The server's data file of a paused upload.</summary>
        string ServerTemp(Default form)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Resume + @"\" + form.UploadID))
                return Path.Combine(_sites.Gated.Uploads, "temp", (string)key.GetValue("Identifier"));
        }

        static string Row(UploadListDataSet ds, string uploadID)
        {
            foreach (UploadListDataSet.UploadsRow row in ds.Uploads.Rows)
                if (row.RowState != System.Data.DataRowState.Deleted && row.UploadID == uploadID) return row.Status;
            return null;
        }

        void ListAction(string list, string uploadID, RowActionType action)
        {
            UploadListUserControl control = (UploadListUserControl)Ui.Control(_summary, list);
            DataGridView grid = (DataGridView)Ui.Control(control, "UploadsGridView");
            // Finds the grid row bound to the upload by its UploadID; First throws if the upload
            // is not in that list.
            int row = grid.Rows.Cast<DataGridViewRow>().First(r => ((System.Data.DataRowView)r.DataBoundItem)["UploadID"].Equals(uploadID)).Index;
            string column = action == RowActionType.Resume ? "ResumeColumn" : action == RowActionType.Pause ? "PauseColumn" : "DeleteColumn";
            // The column index comes from the control's own column field, and raising the cell
            // click runs the same handler as a user's click on that action.
            Ui.Call(grid, "OnCellContentClick", new DataGridViewCellEventArgs(((DataGridViewColumn)Ui.Get(control, column)).Index, row));
        }

        [Fact]
        public void SecondUploadWaitsQueuedAndStartsWhenTheFirstCompletes()
        {
            // The first file is large enough to still be sending when the second is started, which
            // is what puts the second in the queue.
            string first = MakeFile(64 * 1024 * 1024), second = MakeFile(1024 * 1024);
            Default running = StartUpload(first, _sites.Gated.Url, false);
            WaitForSomeBytes(running);
            Default queued = StartUpload(second, _sites.Gated.Url, false);
            Assert.True(Ui.WaitFor(() => Row(StateMachine.CurrentDataSet, queued.UploadID) == "Queued"));
            Assert.Equal("Transfer Queued", Status(queued));
            Assert.Equal("In Progress", Row(StateMachine.CurrentDataSet, running.UploadID));

            // The queued upload completes only after the first one, so a longer wait is given.
            Assert.True(Ui.WaitFor(() => Status(queued) == "Transfer Completed", 60), Status(queued));
            Assert.Equal("Transfer Completed", Status(running));
            Assert.Equal(File.ReadAllBytes(first), Uploaded(first));
            Assert.Equal(File.ReadAllBytes(second), Uploaded(second));
        }

        [Fact]
        public void PauseAndResumeContinueWhereTheUploadStopped()
        {
            string file = MakeFile(24 * 1024 * 1024);
            Default form = StartUpload(file, _sites.Gated.Url, false);
            string id = form.UploadID;

            PauseMidway(form);
            Assert.Equal("Paused", Row(StateMachine.PausedDataSet, id));

            var progress = Record(Ui.Control(form, "UploadedLabel"));
            ListAction("PausedUploadList", id, RowActionType.Resume);
            Assert.True(Ui.WaitFor(() => Row(StateMachine.CurrentDataSet, id) == "In Progress"));
            // Waiting for more than the bytes sent before the pause shows that the resumed upload
            // moves on.
            WaitForSomeBytes(form, SentBytes(form));
            ListAction("CurrentUploadList", id, RowActionType.Pause);
            Assert.True(Ui.WaitFor(() => Row(StateMachine.PausedDataSet, id) == "Paused"), Status(form));

            // After a resume from the paused list and a pause from the current list, the window's
            // Resume button covers the last way back in.
            Ui.Click(form, "ResumeButton");
            Assert.True(Ui.WaitFor(() => Status(form) == "Transfer Completed", 60), Status(form));
            // No progress text that starts from zero bytes shows that each resume went on from the
            // saved position.
            Assert.DoesNotContain(progress, text => text.StartsWith("Transfered 0 Bytes"));
            Assert.Equal(File.ReadAllBytes(file), Uploaded(file));
        }

        [Fact]
        public void CredentialsAreKeptEncryptedInTheResumeDataAndSent()
        {
            string file = MakeFile(24 * 1024 * 1024);
            string stored;
            // The hook authenticates before the fields are filled, answering the credentials
            // dialog with a user name and password.
            Default form = StartUpload(file, _sites.Gated.Url, false, window =>
                Ui.Answer(() => Ui.Call(window, "AuthenticateLinkLabel_LinkClicked", null, null), (dialog, text) =>
                {
                    Ui.Control(dialog, "UserNameTextBox").Text = "alice";
                    Ui.Control(dialog, "PasswordTextBox").Text = "secret";
                    return DialogResult.OK;
                }));
            WaitForSomeBytes(form);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Resume + @"\" + form.UploadID))
                stored = (string)key.GetValue("Credentials");
            Assert.True(Ui.WaitFor(() => Status(form) == "Transfer Completed", 60), Status(form));
            Assert.DoesNotContain("secret", stored);
            // The decrypted value holds the user name and the password, each followed by the \x1
            // separator, with nothing after the last one because no domain was entered.
            Assert.Equal("alice\x1secret\x1", JalviBex.Upload.Encryptor.Decrypt(stored));
            Assert.Equal(File.ReadAllBytes(file), Uploaded(file));
        }

        [Fact]
        public void ClosingDuringAnUploadPausesItAndTheNextStartResumesIt()
        {
            string file = MakeFile(24 * 1024 * 1024);
            Default form = StartUpload(file, _sites.Gated.Url, false);
            string id = form.UploadID;
            WaitForSomeBytes(form);

            // Answering Yes to the close question lets the summary close; the returned list holds
            // the text of each question asked.
            var asked = Ui.Answer(() => _summary.Close(), DialogResult.Yes);
            Assert.Equal("This will pause all current uploads. Do you want to close?", asked[0]);
            Assert.False(_summary.Visible);
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), open => open is ErrorDialog);
            // The wait gives the transfer window time to be disposed before the summary is opened
            // again.
            Ui.WaitFor(() => form.IsDisposed);

            // A fresh summary must find the upload in the paused list and resume it into a single
            // new window.
            _summary = Open();
            Assert.Equal("Paused", Row(StateMachine.PausedDataSet, id));
            ListAction("PausedUploadList", id, RowActionType.Resume);
            Default resumed = Windows.Single();
            Assert.True(Ui.WaitFor(() => Status(resumed) == "Transfer Completed", 60), Status(resumed));
            Assert.Equal(File.ReadAllBytes(file), Uploaded(file));
        }

        [Fact]
        public void CancellingAPausedUploadDropsItHereAndOnTheServer()
        {
            Default form = StartUpload(MakeFile(24 * 1024 * 1024), _sites.Gated.Url, false);
            string id = form.UploadID;
            PauseMidway(form);
            Assert.Equal("Paused", Row(StateMachine.PausedDataSet, id));
            string temp = ServerTemp(form);
            // Before cancelling, the server still holds the partial data of the paused upload.
            Assert.True(File.Exists(temp));

            var asked = Ui.Answer(() => ListAction("PausedUploadList", id, RowActionType.Delete), DialogResult.Yes);
            // Exactly one confirmation is asked; after Yes the row, the server's partial file and
            // the resume key must all be gone.
            Assert.Equal(new[] { "Are you sure you wish to cancel this transfer?" }, asked);
            Assert.True(Ui.WaitFor(() => Row(StateMachine.PausedDataSet, id) == null));
            Assert.False(File.Exists(temp));
            Assert.Null(Registry.CurrentUser.OpenSubKey(Resume + @"\" + id));
        }

        [Fact]
        public void ErrorsShowOnTheTransferWindow()
        {
            var dialogs = new List<Form>();
            Default refused = null;
            Ui.Answer(() =>
            {
                // The refused site's licence rejects uploads; its text must show on the window,
                // not in a dialog, and the window returns to not started with Upload enabled.
                refused = StartUpload(MakeFile(1000), _sites.Refused.Url, false);
                Assert.True(Ui.WaitFor(() => Status(refused) == "This server's licence does not allow uploads."), Status(refused));
            }, (dialog, text) => { dialogs.Add(dialog); return DialogResult.OK; });
            Assert.Empty(dialogs);
            Assert.Equal(FormState.NotStarted, refused.CurrentState);
            Assert.True(Ui.Control(refused, "UploadButton").Enabled);

            string file = MakeFile(24 * 1024 * 1024);
            Default form = StartUpload(file, _sites.Gated.Url, false);
            PauseMidway(form);
            // With the file moved away the resume fails, and the Resume button stays visible for
            // another try.
            File.Move(file, file + ".moved");
            _files.Add(file + ".moved");
            Ui.Click(form, "ResumeButton");
            Assert.True(Ui.WaitFor(() => Status(form).StartsWith("Unable to resume the upload")), Status(form));
            Assert.True(Ui.Control(form, "ResumeButton").Visible);

            File.Move(file + ".moved", file);
            // Appending to the file gives it a size different from the recorded one, which the
            // restart reports.
            File.AppendAllText(file, "longer");
            Ui.Click(form, "ResumeButton");
            Assert.True(Ui.WaitFor(() => Status(form) == "Error when attempting restart - File size does not equal original"), Status(form));
            Assert.True(Ui.Control(form, "ResumeButton").Visible);
        }

        [Fact]
        public void CrcFailureResetsAndSendsTheFileAgain()
        {
            string file = MakeFile(24 * 1024 * 1024);
            Default form = StartUpload(file, _sites.Gated.Url, true);
            PauseMidway(form);
            // File.OpenWrite does not truncate, so this zeroes the first 100 bytes of the server's
            // partial data and keeps its length, which makes the checksum fail on resume.
            using (FileStream temp = File.OpenWrite(ServerTemp(form))) temp.Write(new byte[100], 0, 100);

            Ui.Click(form, "ResumeButton");
            Assert.True(Ui.WaitFor(() => Status(form) == "Transfer Completed", 90), Status(form));
            // Exactly one checksum failure is counted, and the file is still sent again and
            // arrives intact.
            Assert.Equal(1, Ui.Get(form, "_CRCFailureCount"));
            Assert.Equal(File.ReadAllBytes(file), Uploaded(file));
        }
    }
}
