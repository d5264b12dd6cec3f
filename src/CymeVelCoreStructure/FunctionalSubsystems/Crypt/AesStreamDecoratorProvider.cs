using System.IO;
using System.Security.Cryptography;

namespace CymeVelCoreStructure.FunctionalSubsystems.Crypt
{
    /// <summary>
    /// Encrypts with AES-256 in CBC mode with PKCS7 padding; the random IV is written first.
    /// </summary>
    public sealed class AesStreamDecoratorProvider : StreamDecoratorProvider
    {
        private readonly byte[] key;

        public AesStreamDecoratorProvider(byte[] key)
        {
            this.key = key;
        }

        public override Stream Decorate(Stream target)
        {
            Aes aes = Aes.Create();
            aes.Key = key;
            target.Write(aes.IV, 0, aes.IV.Length);
            return new CryptoStream(target, aes.CreateEncryptor(), CryptoStreamMode.Write);
        }
    }
}
