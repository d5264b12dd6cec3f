namespace CymeVelCoreStructure.FunctionalSubsystems.CredentialsStore
{
    /// <summary>
    /// Keeps credentials under integer identifiers.
    /// </summary>
    public interface ICredentialsStore
    {
        /// <summary>
        /// Returns the credentials with the identifier, or null.
        /// </summary>
        IStoredCredentials TryFindCredentials(int id);

        /// <summary>
        /// Stores credentials and returns their new identifier.
        /// </summary>
        int SaveCredential(IStoredCredentials credentials);

        void DeleteCredentials(int id);
    }
}
