using System.Collections.Generic;

namespace CymeVelCoreStructure.FunctionalSubsystems.CredentialsStore
{
    /// <summary>
    /// Credentials store held in memory.
    /// </summary>
    public class MemoryCredentialsStore : ICredentialsStore
    {
        private readonly Dictionary<int, IStoredCredentials> _credentials = new Dictionary<int, IStoredCredentials>();
        private int _lastId;

        public IStoredCredentials TryFindCredentials(int id)
        {
            lock (_credentials)
            {
                IStoredCredentials credentials;
                _credentials.TryGetValue(id, out credentials);
                return credentials;
            }
        }

        public int SaveCredential(IStoredCredentials credentials)
        {
            lock (_credentials)
            {
                _credentials.Add(++_lastId, credentials);
                return _lastId;
            }
        }

        public void DeleteCredentials(int id)
        {
            lock (_credentials)
            {
                _credentials.Remove(id);
            }
        }
    }
}
