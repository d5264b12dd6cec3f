using CymeVelCoreStructure.FunctionalSubsystems.Crypt;

namespace CymeVelCoreStructure.RemoteCommunication
{
    /// <summary>
    /// How a file's bytes travel to the storage server.
    /// </summary>
    public class RemoteFileDescription
    {
        public RemoteFileDescription(bool encrypted, bool compressPackages)
            : this(encrypted ? EncryptionType.Aes : EncryptionType.None, compressPackages, 0)
        {
        }

        public RemoteFileDescription(EncryptionType encryption, bool compressPackages, int index)
        {
            Encryption = encryption;
            CompressPackages = compressPackages;
            Index = index;
        }

        /// <summary>
        /// Encryption of the file's bytes.
        /// </summary>
        public EncryptionType Encryption { get; private set; }

        /// <summary>
        /// Whether the data packages are compressed.
        /// </summary>
        public bool CompressPackages { get; set; }

        /// <summary>
        /// Index of the file's description (kept by the crash-recovery info).
        /// </summary>
        public int Index { get; private set; }
    }
}
