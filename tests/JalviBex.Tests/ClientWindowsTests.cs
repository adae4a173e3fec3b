using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace JalviBex.Tests
{
    public class ClientWindowsTests
    {
        static string SavedFile(string name)
        {
            return Path.Combine(Application.UserAppDataPath, name);
        }

        [Fact]
        public void RefusedLicenceOpensEvaluationExpiredRefusesUpdateKeyAndCloseEnds()
        {
            Ui.SetLicenceState(typeof(SummaryForm).Assembly, "JalviBex.BrivoLix", "Unchecked");
            File.Delete(SavedFile("HistoryDataSet.xml"));
            Form activation = null;
            string title = null, info = null;
            var messages = new List<string>();
            using (SummaryForm summary = new SummaryForm())
            {
                messages = Ui.Answer(summary.Show, (form, text) =>
                {
                    if (text != null)
                    {
                        activation.BeginInvoke((Action)(() => Ui.Click(activation, "CancelDialogButton")));
                        return DialogResult.OK;
                    }
                    activation = form;
                    title = form.Text;
                    info = Ui.Text(form, "InfoLabel");
                    Ui.Control(form, "SerialNumberTextBox").Text = "AAAA-BBBB";
                    form.BeginInvoke((Action)(() => Ui.Click(form, "RegisterLicenseButton")));
                    return DialogResult.None;
                });
                Ui.Pump(300);
                Assert.Equal("Evaluation Expired", title);
                Assert.StartsWith("This evaluation version has now expired.", info);
                Assert.Equal(new[] { "You have entered an invalid license key.\nIf you believe that you are receiving this message in error,\nplease contact support@transfer-service.example" }, messages);
                Assert.Equal(DialogResult.Abort, activation.DialogResult);
                Assert.False(summary.Visible);
            }
            Assert.False(File.Exists(SavedFile("HistoryDataSet.xml")));
        }
    
        static UploadListDataSet.UploadsRow AddRow(UploadListDataSet ds, string id, string status)
        {
            return ds.Uploads.AddUploadsRow(id, "/tmp/" + id + ".bin", "http://127.0.0.1:1/", status, "server-" + id, false, -1, 10, DateTime.MinValue, DateTime.Now);
        }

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
            UploadListDataSet history = new UploadListDataSet();
            AddRow(history, "done", "Completed");
            history.WriteXml(SavedFile("HistoryDataSet.xml"));

            using (SummaryForm summary = OpenSummaryBehindTheGate())
            {
                Assert.Equal("Blade Transfer Services - Enterprise Edition", summary.Text);
                TabControl tabs = (TabControl)Ui.Control(summary, "UploadsTabControl");
                Assert.Equal(new[] { "Current", "Paused", "Completed" }, new[] { tabs.TabPages[0].Text, tabs.TabPages[1].Text, tabs.TabPages[2].Text });

                var seen = new List<string>();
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
                var help = Ui.Answer(() => Ui.Call(summary, "HelpLinkLabel_LinkClicked", null, null), (form, text) =>
                {
                    seen.Add(form.GetType().Name);
                    return DialogResult.OK;
                });
                Assert.StartsWith("Change Product Key: This copy is currently registered with an Enterprise License.", seen[0]);
                Assert.Equal("AboutJalviBex", seen[1]);
                Assert.DoesNotContain("ErrorDialog", seen);
                Assert.All(help, message => Assert.Contains("Blade Transfer Services Client.chm", message));

                UploadListUserControl list = (UploadListUserControl)Ui.Control(summary, "HistoryUploadList");
                DataGridView grid = (DataGridView)Ui.Control(list, "UploadsGridView");
                Assert.Equal(1, StateMachine.HistoryDataSet.Uploads.Rows.Count);
                Assert.Equal(1, grid.Rows.Count);
                int delete = ((DataGridViewColumn)Ui.Get(list, "DeleteColumn")).Index;
                var asked = Ui.Answer(() => Ui.Call(grid, "OnCellContentClick", new DataGridViewCellEventArgs(delete, 0)), DialogResult.Yes);
                Assert.Equal(new[] { "Are you sure you wish to delete this completed transfer?" }, asked);
                Assert.Equal(0, grid.Rows.Count);
            }
            StateMachine.Initialize();
            Assert.Equal(0, StateMachine.HistoryDataSet.Uploads.Rows.Count);
        }

        [Fact]
        public void TransferWindowTakesServerAndCredentialsAndSavesTheServerOnUpload()
        {
            StateMachine.Initialize();
            Ui.Set(typeof(StateMachine), "_ServerLocations", null);
            File.Delete(SavedFile("ServerLocations.xml"));
            StateMachine.AddServer("http://saved.example/");
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "some bytes");

            using (SummaryForm summary = OpenSummaryBehindTheGate())
            {
                Ui.Call(summary, "NewUploadLinkLabel_LinkClicked", null, null);
                Default transfer = ((List<Default>)Ui.Get(summary, "OpenForms"))[0];
                Assert.True(transfer.Visible);

                var listed = new List<string>();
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
                Ui.WaitFor(() => Ui.Control(transfer, "UploadButton").Enabled);
                Assert.StartsWith("Could not find server.", Ui.Text(transfer, "UploadIDLabel"));
                Assert.True(Ui.Control(transfer, "UploadButton").Enabled);

                Ui.Answer(() => Ui.Click(transfer, "SelectUploadServerButton"), (form, text) =>
                {
                    ListBox servers = (ListBox)Ui.Control(form, "ServerListBox");
                    servers.SelectedIndex = 0;
                    Ui.Click(form, "DeleteServerButton");
                    return DialogResult.Cancel;
                });
                transfer.Close();
            }
            Ui.Set(typeof(StateMachine), "_ServerLocations", null);
            var saved = StateMachine.GetServerLocations().ServerAddresses;
            Assert.Equal(1, saved.Rows.Count);
            Assert.Equal("http://127.0.0.1:1/", saved.Rows[0]["Address"]);
            File.Delete(file);
        }
    }
}
