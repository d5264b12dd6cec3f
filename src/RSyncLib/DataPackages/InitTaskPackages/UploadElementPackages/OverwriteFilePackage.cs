using System;
using System.IO;

namespace RSyncLib.DataPackages.InitTaskPackages.UploadElementPackages
{
    /// <summary>
    /// Overwrites the bytes of an existing file.
    /// </summary>
    public sealed class OverwriteFilePackage : UploadRequestPackage
    {
        private readonly long fileId;
        private readonly DateTime localModificationDate;
        private readonly byte attributes;
        private readonly string contentType;
        private readonly byte encryption;

        public OverwriteFilePackage(long fileId, DateTime localModificationDate, byte attributes, string contentType, byte encryption)
            : base(PackageType.OverwriteFile)
        {
            this.fileId = fileId;
            this.localModificationDate = localModificationDate;
            this.attributes = attributes;
            this.contentType = contentType;
            this.encryption = encryption;
        }

        protected override void WriteFields(BinaryWriter writer)
        {
            writer.Write(fileId);
            writer.Write(localModificationDate.ToBinary());
            writer.Write(attributes);
            writer.Write(contentType);
            writer.Write(encryption);
        }
    }
}
