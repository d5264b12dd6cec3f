using System;
using System.IO;
using System.IO.Compression;

namespace Utils
{
    /// <summary>
    /// File helpers: single-entry zip archives.
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// Compression engines: BH7 packs smallest, GZIP packs with the default deflate level.
        /// </summary>
        public enum ZipEngine
        {
            BH7,
            GZIP
        }

        /// <summary>
        /// Writes a zip holding one file under the given entry name, replacing the zip if it exists.
        /// </summary>
        public static void CompressSingleZip(ZipEngine engine, string zipFilePath, string sourceFilePath, string entryName)
        {
            using (FileStream stream = File.Create(zipFilePath))
            using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Create))
            {
                archive.CreateEntryFromFile(sourceFilePath, entryName,
                    engine == ZipEngine.BH7 ? CompressionLevel.SmallestSize : CompressionLevel.Optimal);
            }
        }

        /// <summary>
        /// Tells whether every entry of a zip reads back whole.
        /// </summary>
        public static bool ValidateZipFile(string zipFilePath)
        {
            try
            {
                using (ZipArchive archive = ZipFile.OpenRead(zipFilePath))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        using (Stream entryStream = entry.Open())
                        {
                            entryStream.CopyTo(Stream.Null);
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
