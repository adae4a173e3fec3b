/*
 * Drives the chunked upload service through the client library's TransferServiceWse proxy, which
 * is reached under the extern alias client. A transfer is StartUpload, giving an id and a chunk
 * size, then UploadPart calls with offsets and lengths, then CompleteUpload with the target name
 * and a CRC from the client's CrcStream. The tests inspect the finished file, the temp folder that
 * keeps partial data under the id, the drop listing and the mails captured by the shared SMTP
 * server. Parts may be gzip-compressed, out of order or repeated, and a wrong CRC or a cancel
 * changes what CompleteUpload reports.
 */
extern alias client;

using System;
using System.IO;
using System.IO.Compression;
using client::JalviBex.MimeTro;
using client::JalviBex.Upload;
using Xunit;

namespace MimeTro.Tests
{
    using CompleteState = client::JalviBex.MimeTro.CompleteState;

    [Collection("Sites")]
    public class TransferServiceTests
    {
        readonly Sites _sites;

        public TransferServiceTests(Sites sites)
        {
            _sites = sites;
        }

        static TransferServiceWse Proxy(Site site)
        {
            TransferServiceWse proxy = new TransferServiceWse();
            proxy.Url = site.Url + "TransferService.asmx";
            return proxy;
        }

        /// <summary>
        /// Seeding Random with the length makes each size give the same bytes on every call.
        /// </summary>
        static byte[] Bytes(int length)
        {
            byte[] bytes = new byte[length];
            new Random(length).NextBytes(bytes);
            return bytes;
        }

        static byte[] Part(byte[] data, int offset, int length)
        {
            byte[] part = new byte[length];
            Array.Copy(data, offset, part, 0, length);
            return part;
        }

        /// <summary>
        /// One read pulls the whole array through CrcStream, whose ReadCrc then covers every byte.
        /// </summary>
        static uint Crc(byte[] data)
        {
            using (CrcStream crc = new CrcStream(new MemoryStream(data)))
            {
                crc.Read(new byte[data.Length], 0, data.Length);
                return crc.ReadCrc;
            }
        }

        /// <summary>
        /// Full paths of the files in the uploads' temp folder, where partial data sits under the
        /// upload id.
        /// </summary>
        string[] Temp(Site site)
        {
            return Directory.GetFiles(Path.Combine(site.Uploads, "temp"));
        }

        [Fact]
        public void UploadBehindTheGateLandsInTheUserFolderAndNotifies()
        {
            Site site = _sites.Gated;
            site.SetSettings("NotificationEmailAddress", "ops@example.test");
            byte[] data = Bytes(1500000);
            using (TransferServiceWse proxy = Proxy(site))
            {
                int chunkSize;
                string message;
                string id = proxy.StartUpload("report.bin", data.Length, out chunkSize, out message);
                Assert.Null(message);
                for (int offset = 0; offset < data.Length; offset += chunkSize)
                {
                    // With a chunk size of 1,000,000, for example, the parts would be 1,000,000
                    // bytes at 0 and 500,000 at 1,000,000.
                    int length = Math.Min(chunkSize, data.Length - offset);
                    Assert.Null(proxy.UploadPart(id, Part(data, offset, length), offset, length, false));
                }
                Assert.Equal(CompleteState.Success, proxy.CompleteUpload(id, "report.bin", Crc(data), out message));
            }
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(site.Uploads, "report.bin")));
            // After success no partial data remains in temp.
            Assert.Empty(Temp(site));
            Assert.Contains("report.bin$FileNameLinkButton", site.Get("Drop/Default.aspx"));
            // The mail is awaited because it can arrive after CompleteUpload returns.
            Assert.True(Site.WaitFor(() => _sites.Mail.Contains("File Name report.bin")), "no notification mail");
            Assert.Contains("To: ops@example.test", _sites.Mail);
        }

        [Fact]
        public void CompressedPartsOutOfOrderAndSentTwiceMakeTheSameFile()
        {
            Site site = _sites.Gated;
            byte[] data = new byte[2500000];
            // Runs of 1000 equal bytes compress well; the cast keeps the low eight bits, so index
            // 2,499,999 gives 2499, stored as 195.
            for (int i = 0; i < data.Length; i++) data[i] = (byte)(i / 1000);
            using (TransferServiceWse proxy = Proxy(site))
            {
                int chunkSize;
                string message;
                string id = proxy.StartUpload("packed.bin", data.Length, out chunkSize, out message);
                // Walks down from the last chunk: with a chunk size of 1,000,000, 2,499,999 /
                // 1,000,000 * 1,000,000 is 2,000,000, then 1,000,000, then 0.
                for (int offset = (data.Length - 1) / chunkSize * chunkSize; offset >= 0; offset -= chunkSize)
                {
                    int length = Math.Min(chunkSize, data.Length - offset);
                    MemoryStream packed = new MemoryStream();
                    // leaveOpen keeps packed usable, and disposing the GZipStream flushes the gzip
                    // trailer before ToArray.
                    using (GZipStream gzip = new GZipStream(packed, CompressionMode.Compress, true)) gzip.Write(data, offset, length);
                    // The length passed is the uncompressed size, and true marks the part as
                    // compressed.
                    Assert.Null(proxy.UploadPart(id, packed.ToArray(), offset, length, true));
                }
                // The first chunk is resent uncompressed, and the file must come out the same.
                Assert.Null(proxy.UploadPart(id, Part(data, 0, chunkSize), 0, chunkSize, false));
                Assert.Equal(CompleteState.Success, proxy.CompleteUpload(id, "packed.bin", Crc(data), out message));
            }
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(site.Uploads, "packed.bin")));
        }

        [Fact]
        public void WrongCrcKeepsTheDataAndCrcZeroSkipsTheCheck()
        {
            Site site = _sites.Gated;
            byte[] data = Bytes(1000);
            using (TransferServiceWse proxy = Proxy(site))
            {
                int chunkSize;
                string message;
                string id = proxy.StartUpload("checked.bin", data.Length, out chunkSize, out message);
                proxy.UploadPart(id, data, 0, data.Length, false);
                // XOR with 1 flips the lowest bit so the CRC cannot match; the data must stay in
                // temp for another attempt.
                Assert.Equal(CompleteState.CRCFailure, proxy.CompleteUpload(id, "checked.bin", Crc(data) ^ 1, out message));
                Assert.Contains(Path.Combine(site.Uploads, "temp", id), Temp(site));
                // Completing again with 0 as the CRC succeeds and writes the data kept after the
                // failure.
                Assert.Equal(CompleteState.Success, proxy.CompleteUpload(id, "checked.bin", 0, out message));
            }
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(site.Uploads, "checked.bin")));
        }

        [Fact]
        public void CancelDropsTheReceivedData()
        {
            Site site = _sites.Gated;
            using (TransferServiceWse proxy = Proxy(site))
            {
                int chunkSize;
                string message;
                string id = proxy.StartUpload("cancelled.bin", 20, out chunkSize, out message);
                // Two 10-byte parts fill the announced 20 bytes.
                proxy.UploadPart(id, Bytes(10), 0, 10, false);
                proxy.UploadPart(id, Bytes(10), 10, 10, false);
                Assert.Contains(Path.Combine(site.Uploads, "temp", id), Temp(site));
                proxy.CancelUpload(id);
                Assert.DoesNotContain(Path.Combine(site.Uploads, "temp", id), Temp(site));
                // A cancelled id reports Failure with a not-found message.
                Assert.Equal(CompleteState.Failure, proxy.CompleteUpload(id, "cancelled.bin", 0, out message));
                Assert.Equal("The upload was not found on the server.", message);
            }
        }

        [Fact]
        public void UnlicensedServerRefusesToStart()
        {
            using (TransferServiceWse proxy = Proxy(_sites.Refused))
            {
                int chunkSize;
                string message;
                // A refused licence gives no id and the reason in message.
                Assert.Null(proxy.StartUpload("x.bin", 1, out chunkSize, out message));
                Assert.Equal("This server's licence does not allow uploads.", message);
            }
        }

        [Fact]
        public void NotificationNeedsEnterpriseFeaturesAndAnAddress()
        {
            // Notify is called once through a probe on the refused site, once on the gated site
            // with no address, and once with an address; only the last should mail. The lambda
            // gives the void call a value for the probe's expression block.
            _sites.Refused.SetSettings("NotificationEmailAddress", "ops@example.test");
            _sites.Refused.Probe("new System.Func<string>(() => { MimeTro.Notifier.Notify(\"unlicensed.bin\", \"alice\"); return \"\"; })()");
            _sites.Gated.SetSettings("NotificationEmailAddress", "");
            _sites.Gated.Probe("new System.Func<string>(() => { MimeTro.Notifier.Notify(\"no-address.bin\", \"alice\"); return \"\"; })()");
            _sites.Gated.SetSettings("NotificationEmailAddress", "ops@example.test");
            _sites.Gated.Probe("new System.Func<string>(() => { MimeTro.Notifier.Notify(\"sent.bin\", \"alice\"); return \"\"; })()");

            // Waiting for the last mail first leaves time for any earlier mail to have arrived
            // before the negative checks.
            Assert.True(Site.WaitFor(() => _sites.Mail.Contains("File Name sent.bin")), "no notification mail");
            Assert.DoesNotContain("unlicensed.bin", _sites.Mail);
            Assert.DoesNotContain("no-address.bin", _sites.Mail);
        }
    }
}
