using System.IO;
using System.IO.Compression;

namespace RSyncLib.DataPackages
{
    /// <summary>
    /// A part of a file's bytes: whether it is deflated, its length, the bytes; an empty part ends the file.
    /// </summary>
    public sealed class FileDataPackage : DataPackage
    {
        private readonly byte[] buffer;
        private readonly int offset;
        private readonly int count;
        private readonly bool compressed;

        public FileDataPackage(byte[] buffer, int offset, int count, bool compressed) : base(PackageType.FileData)
        {
            this.buffer = buffer;
            this.offset = offset;
            this.count = count;
            this.compressed = compressed;
        }

        protected override void WriteFields(BinaryWriter writer)
        {
            writer.Write(compressed);
            if (!compressed)
            {
                writer.Write(count);
                writer.Write(buffer, offset, count);
                return;
            }
            var packed = new MemoryStream();
            using (var deflate = new DeflateStream(packed, CompressionLevel.Fastest))
            {
                deflate.Write(buffer, offset, count);
            }
            byte[] bytes = packed.ToArray();
            writer.Write(bytes.Length);
            writer.Write(bytes);
        }
    }
}
