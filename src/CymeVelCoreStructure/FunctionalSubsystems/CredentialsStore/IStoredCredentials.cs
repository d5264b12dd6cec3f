namespace CymeVelCoreStructure.FunctionalSubsystems.CredentialsStore
{
    /// <summary>
    /// Credentials kept by an <see cref="ICredentialsStore"/>.
    /// </summary>
    public interface IStoredCredentials
    {
    }
}
