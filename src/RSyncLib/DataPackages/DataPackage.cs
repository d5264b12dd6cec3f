using System.IO;

namespace RSyncLib.DataPackages
{
    /// <summary>
    /// Type code that starts every package.
    /// </summary>
    public enum PackageType : byte
    {
        Done,
        Error,
        NumberValue,
        FileData,
        SetUpDatabaseBackup,
        UpdateDatabaseBackup,
        RemoveDatabaseBackup,
        UpdateDatabaseBackupSchedule,
        AddDatabaseBackupFile,
        PersistSchedule,
        FindDatabaseBackup,
        FindElement,
        MakeFolders,
        RemoveElements,
        OverwriteFile
    }

    /// <summary>
    /// A package of the RSync protocol: its type code, then its fields as a <see cref="BinaryWriter"/> writes them.
    /// </summary>
    public abstract class DataPackage
    {
        protected DataPackage(PackageType type)
        {
            Type = type;
        }

        /// <summary>
        /// Type code of the package.
        /// </summary>
        public PackageType Type { get; private set; }

        /// <summary>
        /// Returns the bytes of the package.
        /// </summary>
        public byte[] ToArray()
        {
            var buffer = new MemoryStream();
            using (var writer = new BinaryWriter(buffer))
            {
                writer.Write((byte)Type);
                WriteFields(writer);
            }
            return buffer.ToArray();
        }

        /// <summary>
        /// Writes the fields of the package.
        /// </summary>
        protected virtual void WriteFields(BinaryWriter writer)
        {
        }
    }
}
