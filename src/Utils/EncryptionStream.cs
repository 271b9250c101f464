using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Lleap.Common.Logger.Utils
{
    /// <summary>
    /// With encrypt, what is written goes to the underlying stream with AES, one record per flush.
    /// Without it, the underlying stream is read whole: a file that starts with the marker is
    /// decrypted, any other comes back as it is, without the key.
    /// </summary>
    public class EncryptionStream : Stream
    {
        private static readonly byte[] Marker = Encoding.ASCII.GetBytes("#ENCRYPTED LOG\n");
        private static readonly string KeyPath = Path.Combine(Constants.COMMON_APP_DATA_PATH, "Zalrevel Medical", "Logger", "log.key");
        private const int RecordHeaderLength = 4 + 16;

        private readonly Stream underlying;
        private readonly bool encrypt;
        private readonly Aes aes = Aes.Create();
        // Plain text not yet flushed when writing, the whole plain content when reading.
        private readonly MemoryStream buffer = new MemoryStream();

        public EncryptionStream(Stream underlying, bool encrypt)
        {
            this.underlying = underlying;
            this.encrypt = encrypt;
            if (encrypt)
            {
                aes.Key = Key();
                if (underlying.Length == 0)
                    underlying.Write(Marker, 0, Marker.Length);
            }
            else
            {
                ReadAll();
            }
        }

        public override bool CanRead => !encrypt;
        public override bool CanSeek => false;
        public override bool CanWrite => encrypt;
        public override long Length => encrypt ? underlying.Length : buffer.Length;

        public override long Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override int Read(byte[] bytes, int offset, int count) => buffer.Read(bytes, offset, count);

        public override void Write(byte[] bytes, int offset, int count) => buffer.Write(bytes, offset, count);

        /// <summary>
        /// Writes what is pending as one record: the cipher's length, a new IV, the cipher.
        /// </summary>
        public override void Flush()
        {
            if (encrypt && buffer.Length > 0)
            {
                byte[] iv = SystemUtils.GenerateRandomBytes(16);
                byte[] cipher = aes.EncryptCbc(buffer.ToArray(), iv);
                underlying.Write(BitConverter.GetBytes(cipher.Length));
                underlying.Write(iv);
                underlying.Write(cipher);
                buffer.SetLength(0);
            }
            underlying.Flush();
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

        public override void SetLength(long value) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Flush();
                underlying.Dispose();
                aes.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Made once and kept protected on this machine; off Windows both steps throw.
        /// </summary>
        private static byte[] Key()
        {
            if (!File.Exists(KeyPath))
                SystemUtils.WriteToProtectedFile(SystemUtils.GenerateRandomBytes(32), KeyPath);
            return SystemUtils.ReadFromProtectedFile(KeyPath);
        }

        private void ReadAll()
        {
            var content = new MemoryStream();
            underlying.CopyTo(content);
            byte[] bytes = content.ToArray();
            if (!bytes.AsSpan().StartsWith(Marker))
            {
                buffer.Write(bytes);
            }
            else
            {
                aes.Key = SystemUtils.ReadFromProtectedFile(KeyPath);
                // A record that the writer has not finished yet is left out.
                int offset = Marker.Length;
                while (offset + RecordHeaderLength <= bytes.Length)
                {
                    int length = BitConverter.ToInt32(bytes, offset);
                    if (offset + RecordHeaderLength + length > bytes.Length)
                        break;
                    buffer.Write(aes.DecryptCbc(bytes.AsSpan(offset + RecordHeaderLength, length), bytes.AsSpan(offset + 4, 16)));
                    offset += RecordHeaderLength + length;
                }
            }
            buffer.Position = 0;
        }
    }
}
