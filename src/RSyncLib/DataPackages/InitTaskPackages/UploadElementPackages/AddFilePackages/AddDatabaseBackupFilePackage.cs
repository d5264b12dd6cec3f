using System;
using System.IO;

namespace RSyncLib.DataPackages.InitTaskPackages.UploadElementPackages.AddFilePackages
{
    /// <summary>
    /// Adds a backup file of a database backup record into a folder.
    /// </summary>
    public sealed class AddDatabaseBackupFilePackage : UploadRequestPackage
    {
        /// <summary>
        /// Kind of the backup file.
        /// </summary>
        public enum DatabaseBackupType : byte
        {
            Full,
            Diffrential
        }

        private readonly long parentId;
        private readonly string fileName;
        private readonly long fileSize;
        private readonly DateTime localModificationDate;
        private readonly byte attributes;
        private readonly string contentType;
        private readonly byte encryption;
        private readonly long backupInfoId;
        private readonly DatabaseBackupType backupType;
        private readonly string comment;

        public AddDatabaseBackupFilePackage(long parentId, string fileName, long fileSize, DateTime localModificationDate, byte attributes,
            string contentType, byte encryption, long backupInfoId, DatabaseBackupType backupType, string comment)
            : base(PackageType.AddDatabaseBackupFile)
        {
            this.parentId = parentId;
            this.fileName = fileName;
            this.fileSize = fileSize;
            this.localModificationDate = localModificationDate;
            this.attributes = attributes;
            this.contentType = contentType;
            this.encryption = encryption;
            this.backupInfoId = backupInfoId;
            this.backupType = backupType;
            this.comment = comment;
        }

        protected override void WriteFields(BinaryWriter writer)
        {
            writer.Write(parentId);
            writer.Write(fileName);
            writer.Write(fileSize);
            writer.Write(localModificationDate.ToBinary());
            writer.Write(attributes);
            writer.Write(contentType);
            writer.Write(encryption);
            writer.Write(backupInfoId);
            writer.Write((byte)backupType);
            writer.Write(comment);
        }
    }
}
