/*
 * Drives UploadClient directly against the shared gated test site, reading and altering the resume
 * data it keeps in the registry between runs. Each test instance gets its own temp file and upload
 * ID, and both are removed on dispose. Initialise writes the file and starts the upload, so the
 * tests can then restart it with RestartUpload. The tests cover resuming from a saved position
 * with a chunk in flight, the retry limit against an unreachable address, the compression choice,
 * and the time-left and size texts of the transfer window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalviBex.MimeTro;
using JalviBex.Upload;
using MimeTro.Tests;
using Microsoft.Win32;
using Xunit;

namespace JalviBex.Tests
{
    /// <summary>
    /// Shares the Sites fixture with the other classes in the collection, so xUnit does not run
    /// them in parallel against the same sites.
    /// </summary>
    [Collection("Sites")]
    public class UploadClientTests : IDisposable
    {
        const string Resume = @"Software\Blade\TransferServices";
        readonly Sites _sites;
        readonly string _file = Path.Combine(Path.GetTempPath(), "client-" + Guid.NewGuid().ToString("N") + ".bin");
        readonly string _id = Guid.NewGuid().ToString();

        public UploadClientTests(Sites sites)
        {
            _sites = sites;
        }

        public void Dispose()
        {
            File.Delete(_file);
            Registry.CurrentUser.DeleteSubKeyTree(Resume + @"\" + _id, false);
        }

        /// <summary>
        /// Reads what the server stored for this test's file, found by the local file name in the
        /// gated site's upload folder.
        /// </summary>
        byte[] Uploaded()
        {
            return File.ReadAllBytes(Path.Combine(_sites.Gated.Uploads, Path.GetFileName(_file)));
        }

        /// <summary>Starts the upload on the server as the transfer window's first run does.</summary>
        void Initialise(byte[] data, int retries)
        {
            File.WriteAllBytes(_file, data);
            using (UploadClient client = new UploadClient())
                client.InitialiseUpload(_id, _sites.Gated.Url, _file, 4, retries, false, null, DateTime.Now);
        }

        static byte[] Random(int length)
        {
            byte[] data = new byte[length];
            // Seeding by the length gives the same bytes for the same size on every run.
            new Random(length).NextBytes(data);
            return data;
        }

        [Theory]
        [InlineData("0", 2)]
        [InlineData("1", 4)] // all read: slot 0 has nothing to send, slot 1 still sends its chunk again
        public void RestartSendsTheChunkInFlightAgainAndGoesOnFromTheSavedPosition(string inFlightSlot, int chunksRead)
        {
            byte[] original = Random(3 * 1024 * 1024 + 5);
            Initialise(original, 0);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Resume + @"\" + _id, true))
            {
                int chunk = (int)key.GetValue("ChunkSize");
                // read is the bytes the earlier run had taken from the file; when four chunks are
                // asked for, Math.Min caps it at the file length.
                long read = Math.Min((long)chunksRead * chunk, original.Length);
                // An earlier run sent what it read but the second chunk, in flight when it stopped.
                using (TransferServiceWse proxy = new TransferServiceWse())
                {
                    proxy.Url = _sites.Gated.Url + "TransferService.asmx";
                    for (long start = 0; start < read; start += chunk)
                    {
                        byte[] part = original.Skip((int)start).Take((int)Math.Min(chunk, read - start)).ToArray();
                        // Every chunk up to read is sent except the one starting at chunk, the
                        // second, which stands for the part lost in flight.
                        if (start != chunk) proxy.UploadPart((string)key.GetValue("Identifier"), part, start, part.Length, false);
                    }
                }
                // The saved position counts the lost chunk as read but not as completed, so
                // CompletedBytes is read minus one chunk.
                key.SetValue("CurrentPosition", read);
                key.SetValue("CompletedBytes", read - chunk);
                // The slot subkey records the lost second chunk by start and length for the
                // restart to send again; the test runs it under both slot names.
                using (RegistryKey slot = key.CreateSubKey(inFlightSlot))
                {
                    slot.SetValue("StartPosition", (long)chunk);
                    slot.SetValue("Length", chunk);
                }
                // The first chunk changes here; a restart from zero would carry the change.
                byte[] changed = (byte[])original.Clone();
                for (int i = 0; i < chunk; i++) changed[i] = 0;
                File.WriteAllBytes(_file, changed);
                // After this copy changed equals the original again, while the file on disk keeps
                // its zeroed first chunk, so the server copy matches only if the restart does not
                // resend from position zero.
                Array.Copy(original, changed, chunk);

                using (UploadClient client = new UploadClient())
                    Assert.Equal(CompleteState.Success, client.RestartUpload(_id));
                Assert.Equal(changed, Uploaded());
            }
        }

        [Fact]
        public void FailedPartsAreRetriedUpToTheLimitThenTheUploadStopsAndResumesWhole()
        {
            byte[] data = Random(3 * 1024 * 1024);
            Initialise(data, 1);
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Resume + @"\" + _id, true))
                key.SetValue("URL", "http://127.0.0.1:" + Site.FreePort() + "/");
            var states = new List<string>();
            using (UploadClient client = new UploadClient())
            {
                client.ProgressChanged += (s, e) => states.Add(((NotificationState)e.UserState).State);
                client.RestartUpload(_id);
            }
            // With a limit of one retry the client reports a single ERROR before giving up with
            // MAXERROR, and it keeps the resume key.
            Assert.Equal(1, states.Count(state => state == "ERROR"));
            Assert.Equal("MAXERROR", states.Last());
            Assert.NotNull(Registry.CurrentUser.OpenSubKey(Resume + @"\" + _id));

            // Every failed part is still saved for the restart, which sends the whole file.
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(Resume + @"\" + _id, true))
                key.SetValue("URL", _sites.Gated.Url);
            using (UploadClient client = new UploadClient())
                Assert.Equal(CompleteState.Success, client.RestartUpload(_id));
            Assert.Equal(data, Uploaded());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TheFirstChunkDecidesWhetherChunksAreCompressed(bool compressible)
        {
            // A zero-filled buffer compresses well and seeded random bytes do not, so the flag
            // read back after the upload must follow the data.
            byte[] data = compressible ? new byte[2 * 1024 * 1024 + 10] : Random(2 * 1024 * 1024 + 10);
            Initialise(data, 0);
            using (UploadClient client = new UploadClient())
            {
                Assert.Equal(CompleteState.Success, client.RestartUpload(_id));
                Assert.Equal(compressible, Ui.Get(client, "_compressData"));
            }
            Assert.Equal(data, Uploaded());
        }

        [Fact]
        public void TimeLeftComesFromTheRateSinceTheLastReport()
        {
            using (Default form = new Default())
            {
                // With nothing sent yet there is no rate; backdating the start by 3 seconds then
                // gives 1000 bytes in 3 s, and the 9000 bytes left at that rate take 27 seconds.
                Assert.Equal("Calculating...", Ui.Call(form, "GetTimeLeft", 10000L, 0L));
                Ui.Set(form, "_startTime", DateTime.Now.AddSeconds(-3));
                Assert.Equal("27 seconds", Ui.Call(form, "GetTimeLeft", 10000L, 1000L));
                Assert.Equal("Completed", Ui.Call(form, "GetTimeLeft", 10000L, 10000L));
            }
            using (Default form = new Default())
            {
                Ui.Call(form, "GetTimeLeft", 1000000L, 0L);
                Ui.Set(form, "_startTime", DateTime.Now.AddSeconds(-60));
                // 100000 bytes in 60 s is about 1667 bytes a second, so the 900000 left take 540
                // seconds, shown as 9 minutes 0 seconds.
                Assert.Equal("9 minutes 0 seconds", Ui.Call(form, "GetTimeLeft", 1000000L, 100000L));
            }
            using (Default form = new Default())
            {
                // 20 MB a second: less than a tick a byte.
                Ui.Call(form, "GetTimeLeft", 100000000L, 0L);
                Ui.Set(form, "_startTime", DateTime.Now.AddSeconds(-1));
                // 80000000 bytes left at 20000000 a second take 4 seconds.
                Assert.Equal("4 seconds", Ui.Call(form, "GetTimeLeft", 100000000L, 20000000L));
            }
        }

        [Fact]
        public void FileSizesAreShownInTheirUnit()
        {
            using (Default form = new Default())
            {
                var texts = new[] { 0L, 500L, 2048L, 5L << 20 }.Select(size => Ui.Call(form, "FormatFileSize", size));
                // 2048 is 2 KB and 5 << 20 is 5242880, or 5 MB, both shown with two decimals,
                // while sizes under a kilobyte stay in bytes.
                Assert.Equal(new object[] { "0 Bytes", "500 Bytes", "2.00 KB", "5.00 MB" }, texts);
            }
        }
    }
}
