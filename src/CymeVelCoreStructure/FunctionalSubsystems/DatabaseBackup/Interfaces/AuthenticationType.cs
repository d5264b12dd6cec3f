namespace CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup.Interfaces
{
    /// <summary>
    /// How to log in to a SQL server: Windows login or SQL login, each under several names.
    /// </summary>
    public enum AuthenticationType
    {
        WindowsIntegrated = 0,
        None = WindowsIntegrated,
        AuthenticationTypeWindows = WindowsIntegrated,
        SQLAuthentication = 1,
        User = SQLAuthentication,
        Password = SQLAuthentication,
        FullAuthentication = SQLAuthentication
    }
}
