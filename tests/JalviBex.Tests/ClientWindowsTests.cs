/*
 * Tests the client windows in-process and the built executable as a separate process. Each test
 * forces a licence state first, and most reset StateMachine's static _ServerLocations to null so
 * server addresses are read from the saved file again. Saved files live under
 * Application.UserAppDataPath and are shared across tests, so each test deletes or writes the ones
 * it depends on. The process test drives real windows on the X display with xdotool.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MimeTro.Tests;
using Xunit;

namespace JalviBex.Tests
{
    public class ClientWindowsTests
    {
        /// <summary>
        /// UserAppDataPath includes the product version, which is why that version is checked
        /// below.
        /// </summary>
        static string SavedFile(string name)
        {
            return Path.Combine(Application.UserAppDataPath, name);
        }

        [Fact]
        public void RefusedLicenceOpensEvaluationExpiredRefusesUpdateKeyAndCloseEnds()
        {
            Ui.SetLicenceState(typeof(SummaryForm).Assembly, "JalviBex.BrivoLix", "Unchecked");
            // Deleted so the test can show that closing at the licence gate writes no history.
            File.Delete(SavedFile("HistoryDataSet.xml"));
            // The callback first sees the activation form, with text null: it fills in a key and
            // posts a Register click. The next call, with text set, is the refusal; it posts
            // Cancel on the saved form and answers OK.
            Form activation = null;
            string title = null, info = null;
            var messages = new List<string>();
            using (SummaryForm summary = new SummaryForm())
            {
                messages = Ui.Answer(summary.Show, (form, text) =>
                {
                    if (text != null)
                    {
                        // Posted with BeginInvoke so the click runs after the callback returns
                        // rather than inside it.
                        activation.BeginInvoke((Action)(() => Ui.Click(activation, "CancelDialogButton")));
                        return DialogResult.OK;
                    }
                    activation = form;
                    title = form.Text;
                    info = Ui.Text(form, "InfoLabel");
                    Ui.Control(form, "SerialNumberTextBox").Text = "AAAA-BBBB";
                    // Returning None answers nothing for the form itself; the posted click does
                    // the work.
                    form.BeginInvoke((Action)(() => Ui.Click(form, "RegisterLicenseButton")));
                    return DialogResult.None;
                });
                Ui.Pump(300);
                Assert.Equal("Evaluation Expired", title);
                Assert.StartsWith("This evaluation version has now expired.", info);
                Assert.Equal(new[] { "You have entered an invalid license key.\nIf you believe that you are receiving this message in error,\nplease contact support@transfer-service.example" }, messages);
                // A refused licence must end with Abort and leave the summary window hidden.
                Assert.Equal(DialogResult.Abort, activation.DialogResult);
                Assert.False(summary.Visible);
            }
            Assert.False(File.Exists(SavedFile("HistoryDataSet.xml")));
        }
    
        /// <summary>Runs xdotool on the test's X display and returns what it prints.</summary>
        static string Xdotool(string arguments)
        {
            // Standard output is read to its end before WaitForExit, so a full pipe cannot stall
            // the tool; a 30-second timeout fails the test and names the arguments.
            ProcessStartInfo start = new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process xdotool = Process.Start(start))
            {
                string output = xdotool.StandardOutput.ReadToEnd();
                Assert.True(xdotool.WaitForExit(30000), "xdotool " + arguments);
                // Trimmed so a window id can be pasted into the next command.
                return output.Trim();
            }
        }

        [Fact]
        public void ShippedClientEndsCleanlyWhenClosedAfterARefusedKey()
        {
            // Runs the Debug build under mono; the path is quoted in case it holds spaces.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(Site.Repo, "JalviBex/bin/Debug/JalviBex.exe") + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = start.RedirectStandardError = true;
            using (Process client = Process.Start(start))
            {
                // Both streams are read in the background so neither pipe fills while the test
                // waits on windows.
                var output = client.StandardOutput.ReadToEndAsync();
                var errors = client.StandardError.ReadToEndAsync();
                // --sync waits until a window exists, and the anchors require that exact title.
                string window = Xdotool("search --sync --name \"^Evaluation Expired$\"");
                Xdotool("windowfocus " + window + " sleep 0.5 type AAAA-BBBB");
                // Update Key and Close stand at 61% and 85% of the window's width, 57% of its height.
                var size = System.Text.RegularExpressions.Regex.Match(Xdotool("getwindowgeometry " + window), "Geometry: (\\d+)x(\\d+)").Groups;
                // Integer math, multiply before divide: for a 400x300 window the row is 300*57/100
                // = 171, Update Key is at x 244 and Close at x 340.
                string row = " " + int.Parse(size[2].Value) * 57 / 100 + " click 1";
                Xdotool("mousemove --window " + window + " " + int.Parse(size[1].Value) * 61 / 100 + row);
                // The refusal comes up under the client's own title; Return dismisses it before
                // Close is clicked.
                Xdotool("windowfocus " + Xdotool("search --sync --name \"^Veltrax Transfer Services Client$\"") + " sleep 0.5 key Return");
                Xdotool("sleep 0.5 mousemove --window " + window + " " + int.Parse(size[1].Value) * 85 / 100 + row);
                // The client must exit by itself with code 0 and print no unhandled exception on
                // either stream.
                Assert.True(client.WaitForExit(30000));
                Assert.Equal(0, client.ExitCode);
                Assert.DoesNotContain("unhandled exception", output.Result + errors.Result, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Every row points at loopback port 1, the same server address the upload test expects to
        /// fail on.
        /// </summary>
        static UploadListDataSet.UploadsRow AddRow(UploadListDataSet ds, string id, string status)
        {
            return ds.Uploads.AddUploadsRow(id, "/tmp/" + id + ".bin", "http://127.0.0.1:1/", status, "server-" + id, false, -1, 10, DateTime.MinValue, DateTime.Now);
        }

        /// <summary>
        /// Enterprise opens the summary without the activation form, and the null cache makes
        /// server addresses load from the saved file.
        /// </summary>
        static SummaryForm OpenSummaryBehindTheGate()
        {
            Ui.SetLicenceState(typeof(SummaryForm).Assembly, "JalviBex.BrivoLix", "Enterprise");
            Ui.Set(typeof(StateMachine), "_ServerLocations", null);
            SummaryForm summary = new SummaryForm();
            summary.Show();
            return summary;
        }

        [Fact]
        public void SummaryWindowBehindTheGateOpensItsDialogsAndDeletesACompletedUpload()
        {
            // Written before the window opens, so the summary starts with two completed rows.
            UploadListDataSet history = new UploadListDataSet();
            AddRow(history, "done", "Completed");
            AddRow(history, "keyed", "Completed");
            history.WriteXml(SavedFile("HistoryDataSet.xml"));

            using (SummaryForm summary = OpenSummaryBehindTheGate())
            {
                Assert.Equal("Blade Transfer Services - Enterprise Edition", summary.Text);
                TabControl tabs = (TabControl)Ui.Control(summary, "UploadsTabControl");
                Assert.Equal(new[] { "Current", "Paused", "Completed" }, new[] { tabs.TabPages[0].Text, tabs.TabPages[1].Text, tabs.TabPages[2].Text });

                var seen = new List<string>();
                // Collects the product key dialog's title and info text, then the About form's
                // type name.
                Ui.Answer(() => Ui.Call(summary, "ProductKeyLinkLabel_LinkClicked", null, null), (form, text) =>
                {
                    seen.Add(form.Text + ": " + Ui.Text(form, "InfoLabel"));
                    return DialogResult.Abort;
                });
                Ui.Answer(() => Ui.Call(summary, "AboutLinkLabel_LinkClicked", null, null), (form, text) =>
                {
                    seen.Add(form.GetType().Name);
                    return DialogResult.OK;
                });
                // Help starts the viewer that MONO_HELP_VIEWER names (here a script that records its
                // arguments) on the .chm of the program's folder; the build puts it beside JalviBex.exe.
                string viewer = Path.GetTempFileName(), opened = viewer + ".args";
                File.WriteAllText(viewer, "#!/bin/sh\necho \"$@\" > \"" + opened + "\"\n");
                // GetTempFileName makes a plain file, so it must be executable before the viewer
                // is started.
                Process.Start("chmod", "+x " + viewer).WaitForExit();
                Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
                var help = Ui.Answer(() =>
                {
                    Ui.Call(summary, "HelpLinkLabel_LinkClicked", null, null);
                    // The viewer is a separate process, so the test waits until its argument file
                    // has content.
                    Ui.WaitFor(() => File.Exists(opened) && new FileInfo(opened).Length > 0);
                }, DialogResult.OK);
                // No message box may appear while help opens.
                Assert.Empty(help);
                Assert.Equal(Application.StartupPath + "/Blade Transfer Services Client.chm\n", File.ReadAllText(opened));
                Assert.True(File.Exists(Path.Combine(Site.Repo, "JalviBex/bin/Debug/Blade Transfer Services Client.chm")));
                Assert.StartsWith("Change Product Key: This copy is currently registered with an Enterprise License.", seen[0]);
                Assert.Equal("AboutJalviBex", seen[1]);
                // About shows the product version, which also names the data folder: the same from build to build.
                Assert.Equal("1.0.0", typeof(SummaryForm).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion);
                Assert.DoesNotContain("ErrorDialog", seen);

                UploadListUserControl list = (UploadListUserControl)Ui.Control(summary, "HistoryUploadList");
                DataGridView grid = (DataGridView)Ui.Control(list, "UploadsGridView");
                Assert.Equal(2, StateMachine.HistoryDataSet.Uploads.Rows.Count);
                Assert.Equal(2, grid.Rows.Count);
                // Index read by reflection; the click on row 0 is raised directly, and answering
                // Yes removes the row.
                int delete = ((DataGridViewColumn)Ui.Get(list, "DeleteColumn")).Index;
                var asked = Ui.Answer(() => Ui.Call(grid, "OnCellContentClick", new DataGridViewCellEventArgs(delete, 0)), DialogResult.Yes);
                Assert.Equal(new[] { "Are you sure you wish to delete this completed transfer?" }, asked);
                Assert.Equal(1, grid.Rows.Count);

                // The Delete key on the selected row asks the same; No keeps the row, Yes deletes it.
                grid.Rows[0].Selected = true;
                // No keeps the row and Yes deletes it: one click question plus two key questions
                // makes three, and the grid ends empty.
                foreach (DialogResult answer in new[] { DialogResult.No, DialogResult.Yes })
                    asked.AddRange(Ui.Answer(() => Ui.Call(grid, "OnKeyDown", new KeyEventArgs(Keys.Delete)), answer));
                Assert.Equal(3, asked.Count);
                Assert.All(asked, question => Assert.Equal("Are you sure you wish to delete this completed transfer?", question));
                Assert.Equal(0, grid.Rows.Count);
                summary.Close();
            }
            // After reinitialising, the test expects no history rows, so both deletions must have
            // reached the saved history.
            StateMachine.Initialize();
            Assert.Equal(0, StateMachine.HistoryDataSet.Uploads.Rows.Count);
        }

        [Fact]
        public void TransferWindowTakesServerAndCredentialsAndSavesTheServerOnUpload()
        {
            // Clears memory and file, then saves one server, so the dialog lists exactly that one.
            StateMachine.Initialize();
            Ui.Set(typeof(StateMachine), "_ServerLocations", null);
            File.Delete(SavedFile("ServerLocations.xml"));
            StateMachine.AddServer("http://saved.example/");
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "some bytes");

            using (SummaryForm summary = OpenSummaryBehindTheGate())
            {
                Ui.Call(summary, "NewUploadLinkLabel_LinkClicked", null, null);
                // The new transfer window is the first entry in the summary's OpenForms list.
                Default transfer = ((List<Default>)Ui.Get(summary, "OpenForms"))[0];
                Assert.True(transfer.Visible);

                var listed = new List<string>();
                // The callback records the listed addresses, then types a new one, which OK must
                // carry into the transfer window.
                Ui.Answer(() => Ui.Click(transfer, "SelectUploadServerButton"), (form, text) =>
                {
                    foreach (object item in ((ListBox)Ui.Control(form, "ServerListBox")).Items)
                        listed.Add((string)((System.Data.DataRowView)item)["Address"]);
                    Ui.Control(form, "ServerAddressTextBox").Text = "http://127.0.0.1:1/";
                    return DialogResult.OK;
                });
                Assert.Equal(new[] { "http://saved.example/" }, listed);
                Assert.Equal("http://127.0.0.1:1/", Ui.Text(transfer, "UploadURLTextBox"));

                Ui.Answer(() => Ui.Call(transfer, "AuthenticateLinkLabel_LinkClicked", null, null), (form, text) =>
                {
                    Ui.Control(form, "UserNameTextBox").Text = "alice";
                    Ui.Control(form, "PasswordTextBox").Text = "secret";
                    return DialogResult.OK;
                });
                Assert.Equal("alice", ((System.Net.NetworkCredential)Ui.Get(transfer, "_Credentials")).UserName);

                Ui.Control(transfer, "FilePathTextBox").Text = file;
                Ui.Click(transfer, "UploadButton");
                // The upload runs in the background; the re-enabled button marks its end, and
                // nothing listens on loopback port 1.
                Ui.WaitFor(() => Ui.Control(transfer, "UploadButton").Enabled);
                Assert.StartsWith("Could not find server.", Ui.Text(transfer, "UploadIDLabel"));
                Assert.True(Ui.Control(transfer, "UploadButton").Enabled);

                // Deletes the earlier saved server; Cancel must not bring it back.
                Ui.Answer(() => Ui.Click(transfer, "SelectUploadServerButton"), (form, text) =>
                {
                    ListBox servers = (ListBox)Ui.Control(form, "ServerListBox");
                    servers.SelectedIndex = 0;
                    Ui.Click(form, "DeleteServerButton");
                    return DialogResult.Cancel;
                });
                transfer.Close();
            }
            // Reloaded from file: only the address the upload used remains.
            Ui.Set(typeof(StateMachine), "_ServerLocations", null);
            var saved = StateMachine.GetServerLocations().ServerAddresses;
            Assert.Equal(1, saved.Rows.Count);
            Assert.Equal("http://127.0.0.1:1/", saved.Rows[0]["Address"]);
            File.Delete(file);
        }
    }
}
