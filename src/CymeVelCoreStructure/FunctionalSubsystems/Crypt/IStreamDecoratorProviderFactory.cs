namespace CymeVelCoreStructure.FunctionalSubsystems.Crypt
{
    /// <summary>
    /// Gives the stream decorator of an encryption type.
    /// </summary>
    public interface IStreamDecoratorProviderFactory
    {
        /// <summary>
        /// Returns the decorator provider of <paramref name="encryption"/>.
        /// </summary>
        StreamDecoratorProvider GetProvider(EncryptionType encryption);
    }
}
