using System;

namespace CymeVelCoreStructure.FunctionalSubsystems.CredentialsStore
{
    /// <summary>
    /// A user name and password.
    /// </summary>
    [Serializable]
    public class OrdinaryCredentials : IStoredCredentials
    {
        public OrdinaryCredentials(string user, string password)
        {
            User = user;
            Password = password;
        }

        public string User { get; private set; }

        public string Password { get; private set; }
    }
}
