/*
 * Wraps a readable stream and folds every byte that passes through Read into a running CRC-32,
 * using a lookup table built once for the type. Reads pass straight to the inner stream. Seeking,
 * setting Position, setting the length and writing all throw NotSupportedException, so the
 * checksum covers the bytes in the order they were read. Disposing it also disposes the inner
 * stream.
 */
using System.IO;

namespace JalviBex.Upload
{
    /// <summary>
    /// Read-through stream that computes the CRC-32 (IEEE 802.3, as zip and gzip use) of every
    /// byte read through it. The client and the server compute the upload's checksum with it.
    /// </summary>
    public class CrcStream : Stream
    {
        static readonly uint[] Table = MakeTable();

        readonly Stream _stream;
        /// <summary>
        /// The register starts at all ones, and ReadCrc XORs it with all ones. With no bytes read,
        /// ReadCrc is 0xFFFFFFFF ^ 0xFFFFFFFF = 0.
        /// </summary>
        uint _crc = 0xFFFFFFFF;

        public CrcStream(Stream stream)
        {
            _stream = stream;
        }

        /// <summary>
        /// The CRC-32 of all the bytes read so far.
        /// </summary>
        public uint ReadCrc
        {
            get { return _crc ^ 0xFFFFFFFF; }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = _stream.Read(buffer, offset, count);
            // Only the bytes actually returned are hashed, from offset up to offset + read. A
            // short read, or 0 at end of stream, adds nothing.
            for (int i = offset; i < offset + read; i++)
            {
                _crc = Table[(_crc ^ buffer[i]) & 0xFF] ^ (_crc >> 8);
            }
            return read;
        }

        static uint[] MakeTable()
        {
            uint[] table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                {
                    // Each entry is its index shifted right eight times, XORed with the reflected
                    // polynomial whenever the dropped bit is 1. Index 0 therefore stays 0.
                    c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return false; } }
        public override long Length { get { return _stream.Length; } }
        public override long Position
        {
            get { return _stream.Position; }
            set { throw new System.NotSupportedException(); }
        }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) { throw new System.NotSupportedException(); }
        public override void SetLength(long value) { throw new System.NotSupportedException(); }
        public override void Write(byte[] buffer, int offset, int count) { throw new System.NotSupportedException(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _stream.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
