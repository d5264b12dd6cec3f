using System;
using System.IO;
using RSyncLib.DataPackages;

namespace RSyncLib
{
    /// <summary>
    /// Write-only stream that sends what is written to it as file data packages.
    /// </summary>
    public sealed class FileDataStream : Stream
    {
        private readonly PackageOrientedStream pOS;
        private readonly bool compress;

        public FileDataStream(PackageOrientedStream pOS, bool compress)
        {
            this.pOS = pOS;
            this.compress = compress;
        }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() { }
        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (count > 0)
            {
                pOS.SendPackage(new FileDataPackage(buffer, offset, count, compress));
            }
        }

        /// <summary>
        /// Sends the empty package that ends the file's data.
        /// </summary>
        public void Complete()
        {
            pOS.SendPackage(new FileDataPackage(Array.Empty<byte>(), 0, 0, false));
        }
    }
}
