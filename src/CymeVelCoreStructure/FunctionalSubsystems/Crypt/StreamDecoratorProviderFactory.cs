using System.IO;
using System.Security.Cryptography;

namespace CymeVelCoreStructure.FunctionalSubsystems.Crypt
{
    /// <summary>
    /// Gives the decorators; the AES key is kept in a file of the profile, made at its first use.
    /// </summary>
    public sealed class StreamDecoratorProviderFactory : IStreamDecoratorProviderFactory
    {
        private readonly string keyFilePath;

        public StreamDecoratorProviderFactory(string keyFilePath)
        {
            this.keyFilePath = keyFilePath;
        }

        public StreamDecoratorProvider GetProvider(EncryptionType encryption)
        {
            if (encryption == EncryptionType.None)
            {
                return new StreamDecoratorProvider();
            }
            if (!File.Exists(keyFilePath))
            {
                File.WriteAllBytes(keyFilePath, RandomNumberGenerator.GetBytes(32));
            }
            return new AesStreamDecoratorProvider(File.ReadAllBytes(keyFilePath));
        }
    }
}
