using System.IO;
using RSyncLib.DataPackages;

namespace RSyncLib
{
    /// <summary>
    /// Frames packages over a stream: a 4-byte length, then the package (its type code, then its fields).
    /// </summary>
    public class PackageOrientedStream
    {
        private readonly BinaryReader reader;
        private readonly BinaryWriter writer;

        public PackageOrientedStream(Stream stream)
        {
            reader = new BinaryReader(stream);
            writer = new BinaryWriter(stream);
        }

        /// <summary>
        /// Sends a package.
        /// </summary>
        public void SendPackage(DataPackage package)
        {
            byte[] data = package.ToArray();
            writer.Write(data.Length);
            writer.Write(data);
            writer.Flush();
        }

        /// <summary>
        /// Reads the next package (type code first); an error package is thrown as its exception.
        /// </summary>
        public byte[] ReadPackage()
        {
            int length = reader.ReadInt32();
            byte[] data = reader.ReadBytes(length);
            if (data.Length < length || length == 0)
            {
                throw new EndOfStreamException();
            }
            if (data[0] == (byte)PackageType.Error)
            {
                throw ErrorPackage.ToException(data);
            }
            return data;
        }
    }
}
