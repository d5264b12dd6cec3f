using CymeVelCommon.Paths;
using CymeVelCoreStructure.FunctionalSubsystems.CachedFileSystem;
using CymeVelCoreStructure.RemoteCommunication.RSync;
using CymeVelRemoteActions.RSync.RemoteActions;
using RSyncLib.DataPackages;

namespace CymeVelCoreStructure.HighLevelLogic
{
    /// <summary>
    /// Asks the storage server, one session a query.
    /// </summary>
    public sealed class UserQueriesFacade : IUserQueriesFacade
    {
        private readonly IRSyncConnector connector;
        private readonly global::Utils.ILoggedUserContext context;

        public UserQueriesFacade(IRSyncConnector connector, global::Utils.ILoggedUserContext context)
        {
            this.connector = connector;
            this.context = context;
        }

        public long? GetDatabaseBackupId(string server, string database)
        {
            return Ask(PackageType.FindDatabaseBackup, server, database);
        }

        /// <summary>
        /// Returns a handle whose element has no id when nothing is at the path.
        /// </summary>
        public IFileSystemHandle GetFileSystemHandle(CymeVelVisualRemotePath path)
        {
            return new Element(Ask(PackageType.FindElement, path.FullPath));
        }

        private long? Ask(PackageType type, params string[] values)
        {
            using (var action = new PackageRemoteAction(context, new StringsRequestPackage(type, values), true))
            using (IActionSession session = connector.CreateSingleActionSession())
            {
                session.PerformAction(action);
                return action.Number == 0 ? null : action.Number;
            }
        }

        /// <summary>
        /// The element found at a path, and its own handle.
        /// </summary>
        private sealed class Element : IFileSystemHandle, IFileSystemElement
        {
            public Element(long? databaseId)
            {
                DatabaseId = databaseId;
            }

            public long? DatabaseId { get; private set; }

            public IFileSystemElement GetElement()
            {
                return this;
            }

            public void Dispose()
            {
            }
        }
    }
}
