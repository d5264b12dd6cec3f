namespace CymeVelCoreStructure.FunctionalSubsystems.Crypt
{
    /// <summary>
    /// Encryption of the bytes of an uploaded file.
    /// </summary>
    public enum EncryptionType
    {
        None = 0,
        Aes = 1
    }
}
