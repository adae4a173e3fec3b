using System;
using System.IO;
using System.IO.Compression;
using System.Web.Services;
using JalviBex.Upload;

namespace MimeTro
{
    /// <summary>
    /// The upload web service the client calls: an upload is started, its parts are written into
    /// a file of its own under the upload directory's temp folder, in any order, and on completion
    /// the file, checked against the client's CRC-32 when one is given, moves to the user's folder.
    /// </summary>
    [WebService(Namespace = "http://www.transfer-service.example/TransferService/")]
    public class TransferService : System.Web.Services.WebService
    {
        /// <summary>
        /// 1 MB a part: sent as base64 in a SOAP message, it stays within ASP.NET's default
        /// request size of 4 MB.
        /// </summary>
        const int ChunkSize = 1024 * 1024;

        const string NotFound = "The upload was not found on the server.";

        [WebMethod]
        public string StartUpload(string fileName, long fileSize, out int chunkSize, out string message)
        {
            if (BrivoLix.IsUnlicensed)
            {
                // A refusal is a message, which the client shows so the user can pick another server.
                chunkSize = 0;
                message = new ServerUnlicensedException().Message;
                return null;
            }
            string identifier = Guid.NewGuid().ToString();
            Directory.CreateDirectory(TempFolder);
            File.Create(TempFile(identifier)).Close();
            chunkSize = ChunkSize;
            message = null;
            return identifier;
        }

        [WebMethod]
        public string UploadPart(string identifier, byte[] data, long position, int length, bool compressed)
        {
            string file = TempFile(identifier);
            if (!File.Exists(file))
            {
                return NotFound;
            }
            if (compressed)
            {
                byte[] expanded = new byte[length];
                using (GZipStream gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
                {
                    int read = 0, n;
                    while (read < length && (n = gzip.Read(expanded, read, length - read)) > 0)
                    {
                        read += n;
                    }
                }
                data = expanded;
            }
            // Up to four parts arrive at once, each writing its own range.
            using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
            {
                stream.Seek(position, SeekOrigin.Begin);
                stream.Write(data, 0, length);
            }
            return null;
        }

        [WebMethod]
        public CompleteState CompleteUpload(string identifier, string fileName, uint crc, out string message)
        {
            message = null;
            string file = TempFile(identifier);
            if (!File.Exists(file))
            {
                message = NotFound;
                return CompleteState.Failure;
            }
            // A crc of 0 asks for no check. On a failure the data stays for the client's resend.
            if (crc != 0 && Crc(file) != crc)
            {
                return CompleteState.CRCFailure;
            }

            string user = User.Identity.Name;
            string folder = Path.Combine(ZenbeTro.GetValue("UploadDirectory"), UsersAndFoldersConfiguration.GetFolderForUser(user, true));
            Directory.CreateDirectory(folder);
            string target = Path.Combine(folder, Path.GetFileName(fileName));
            File.Delete(target);
            File.Move(file, target);

            Notifier.Notify(fileName, user);
            return CompleteState.Success;
        }

        [WebMethod]
        public void CancelUpload(string identifier)
        {
            File.Delete(TempFile(identifier));
        }

        static uint Crc(string file)
        {
            using (CrcStream reader = new CrcStream(File.OpenRead(file)))
            {
                byte[] buffer = new byte[64 * 1024];
                while (reader.Read(buffer, 0, buffer.Length) > 0)
                {
                }
                return reader.ReadCrc;
            }
        }

        static string TempFolder
        {
            get { return Path.Combine(ZenbeTro.GetValue("UploadDirectory"), "temp"); }
        }

        /// <summary>
        /// The upload's data; the identifier must be one StartUpload gave, a GUID.
        /// </summary>
        static string TempFile(string identifier)
        {
            return Path.Combine(TempFolder, new Guid(identifier).ToString());
        }
    }
}
