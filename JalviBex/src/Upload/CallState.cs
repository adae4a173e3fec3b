using System;
using Microsoft.Win32;
using JalviBex.MimeTro;

namespace JalviBex.Upload
{
    /// <summary>
    /// One upload thread's slot: the chunk it has in flight, the proxy sending it, and the
    /// registry subkey (named by ID) that keeps the chunk's range for a resume.
    /// </summary>
    public class CallState
    {
        public string ID;
        public bool Resend;
        public long StartPosition;
        /// <summary>
        /// -1 until a chunk is read, so that SendChunk takes the server's chunk size.
        /// </summary>
        public int Length = -1;
        public TransferServiceWse Uploader;
        public IAsyncResult Result;
        public RegistryKey RegistryKey;
    }
}
