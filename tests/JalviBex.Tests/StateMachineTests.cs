/*
 * Exercises the upload bookkeeping, the server address list, credential encryption and the
 * checksum stream against the real per-user registry and application data folder. The first test
 * seeds resume keys, then walks two uploads through queueing, resuming, pausing and completion. It
 * then reloads state to find the finished upload in history. The other tests check three things:
 * saved server addresses keep no duplicates, encrypted credentials round-trip, and the checksum
 * stream sums exactly what is read through it.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using JalviBex.Upload;
using Microsoft.Win32;
using Xunit;

namespace JalviBex.Tests
{
    public class StateMachineTests
    {
        const string Resume = @"Software\Blade\TransferServices";

        /// <summary>Resume data as UploadClient.SetupRegistry writes it.</summary>
        static void WriteResumeData(string uploadID)
        {
            // Each upload gets its own subkey named by its ID under the shared resume key, so
            // deleting the parent tree clears every seeded upload at once.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Resume + @"\" + uploadID))
            {
                key.SetValue("Filename", "/tmp/" + uploadID + ".bin");
                key.SetValue("URL", "http://127.0.0.1:1/");
                key.SetValue("Identifier", "server-" + uploadID);
                key.SetValue("NumOfRetries", -1);
                key.SetValue("CRCCheck", true);
                key.SetValue("FileSize", 1234L);
                key.SetValue("StartTime", DateTime.Now.ToString());
            }
        }

        /// <summary>
        /// Returns null when no row has the ID, which the test uses to check that a paused upload
        /// has left the current list.
        /// </summary>
        static string Status(UploadListDataSet ds, string uploadID)
        {
            foreach (UploadListDataSet.UploadsRow row in ds.Uploads.Rows)
                if (row.UploadID == uploadID) return row.Status;
            return null;
        }

        [Fact]
        public void UploadsMoveBetweenCurrentPausedAndHistory()
        {
            // Clearing the resume key and the saved history file first means Initialize starts
            // from no uploads, whatever an earlier run left behind.
            Registry.CurrentUser.DeleteSubKeyTree(Resume, false);
            File.Delete(Path.Combine(Application.UserAppDataPath, "HistoryDataSet.xml"));
            StateMachine.Initialize();
            WriteResumeData("first");
            WriteResumeData("second");
            try
            {
                Assert.True(StateMachine.NewUpload("first"));
                // A second NewUpload for the same ID must be refused and leave the first row
                // queued.
                Assert.False(StateMachine.NewUpload("first"));
                Assert.Equal("Queued", Status(StateMachine.CurrentDataSet, "first"));
                // With nothing running, resuming the first upload succeeds; the second is then
                // refused while the first runs, and stays Queued.
                Assert.True(StateMachine.ResumeUpload("first"));

                Assert.True(StateMachine.NewUpload("second"));
                Assert.False(StateMachine.ResumeUpload("second"));
                Assert.Equal("Queued", Status(StateMachine.CurrentDataSet, "second"));

                // Pausing moves the row out of the current set into the paused set, which leaves
                // the second upload as the next one queued.
                StateMachine.PauseUpload("first", false);
                Assert.Null(Status(StateMachine.CurrentDataSet, "first"));
                Assert.Equal("Paused", Status(StateMachine.PausedDataSet, "first"));
                Assert.Equal("second", StateMachine.GetNextQueuedUpload().UploadID);

                StateMachine.CompleteUpload("second");
                Assert.Null(StateMachine.GetNextQueuedUpload());
                // With the resume data gone, the completed upload can only come back from the
                // history that Initialize reloads.
                Registry.CurrentUser.DeleteSubKeyTree(Resume, false);
                StateMachine.Initialize();
                var done = (UploadListDataSet.UploadsRow)StateMachine.HistoryDataSet.Uploads.Rows[0];
                Assert.Equal("Completed", done.Status);
                Assert.True(done.CompletionTime > DateTime.Now.AddMinutes(-1));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(Resume, false);
            }
        }

        [Fact]
        public void ServerListKeepsNoDuplicatesAndForgetsADeletedServer()
        {
            File.Delete(Path.Combine(Application.UserAppDataPath, "ServerLocations.xml"));
            // Setting the cached list to null makes the next access start from the deleted file;
            // doing it again before reading makes the check use only what was saved.
            Ui.Set(typeof(StateMachine), "_ServerLocations", null);
            StateMachine.AddServer("http://one.example/");
            StateMachine.AddServer("http://one.example/");
            StateMachine.AddServer("http://two.example/");
            StateMachine.DeleteServer("http://one.example/");

            Ui.Set(typeof(StateMachine), "_ServerLocations", null);
            var saved = StateMachine.GetServerLocations().ServerAddresses;
            Assert.Equal(1, saved.Rows.Count);
            Assert.Equal("http://two.example/", saved.Rows[0]["Address"]);
        }

        [Fact]
        public void EncryptorRoundTripsTheCredentials()
        {
            string plain = "alice\x1secret\x1domain";
            string stored = Encryptor.Encrypt(plain);
            // Decoding the stored text as Base64 must succeed, and the decoded bytes must not hold
            // the password in clear.
            Assert.DoesNotContain("secret", Encoding.UTF8.GetString(Convert.FromBase64String(stored)));
            Assert.Equal(plain, Encryptor.Decrypt(stored));
        }

        [Fact]
        public void CrcStreamGivesTheCrc32OfWhatIsRead()
        {
            using (CrcStream crc = new CrcStream(new MemoryStream(Encoding.ASCII.GetBytes("123456789"))))
            {
                byte[] buffer = new byte[4];
                while (crc.Read(buffer, 0, buffer.Length) > 0) { }
                // The 4-byte buffer takes the nine digits in reads of 4, 4 and 1, so the checksum
                // must carry across reads; 0xCBF43926 is the standard CRC-32 check value for the
                // ASCII digits 1 to 9.
                Assert.Equal(0xCBF43926u, crc.ReadCrc);
            }
        }
    }
}
