/*
 * Builds the remote action objects used for database backups and passes the logged-in user context
 * to each one. Only the add-backup action gets extra setup: its remote file description has its
 * compression flag set from the package compression feature, and a stream decorator provider is
 * chosen from its encryption setting. The other methods pass their arguments straight to the
 * action constructors, except that the schedule update converts the id type.
 */
using CymeVel.SQLServerDatabaseBackup.Remote;
using CymeVel.SQLServerDatabaseBackup.Remote.Actions;
using CymeVelCoreStructure.FunctionalSubsystems;
using CymeVelCoreStructure.FunctionalSubsystems.Crypt;
using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;
using CymeVelCoreStructure.RemoteCommunication;
using CymeVelCoreStructure.RemoteCommunication.Actions;
using CymeVelCoreStructure.RemoteCommunication.Actions.Upload;
using CymeVelRemoteActions.RSync.RemoteActions.Synchronization;
using System;
using System.IO;
using Utils;

internal sealed class DatabaseBackupActionFactory : IDBBackupRemoteActionsFactory
{
    public DatabaseBackupActionFactory(ILoggedUserContext loggedUser, IStreamDecoratorProviderFactory streamDecoratorProviderFactory, AbstractPackageCompressionFeature packageCompressionFeature)
    {
        this.streamDecoratorProviderFactory = streamDecoratorProviderFactory;
        this.packageCompressionFeature = packageCompressionFeature;
        this.loggedUser = loggedUser;
    }
    
    public IAddRemoteAction CreateAddDatabaseBackupAction(long parentId, string fileName, long fileSize, 
        DateTime localModificationDate, byte attributes, string contentType, FileStream localFileStream,
        RemoteFileDescription remoteFileDescription, long backupInfoIdOnServer, string backupComment, DBBackupType type)
    {
        // Changes the caller's description in place, so the action and any other holder of this
        // object see the compression result of EnsureAvaliability(true).
        remoteFileDescription.CompressPackages = packageCompressionFeature.EnsureAvaliability(true);

        return new AddDatabaseBackupFileAction(loggedUser, parentId, fileName,
            localModificationDate, attributes, contentType, localFileStream, remoteFileDescription,
            streamDecoratorProviderFactory.GetProvider(remoteFileDescription.Encryption), backupInfoIdOnServer, backupComment,
            type);
    }

    public ISetUpDatabaseBackupRemoteAction CreateSetUpDatabaseBackup(string userSid, string serverName, string databaseName, uint maxBackupsAmount, string scheduleName)
    {
        return new SetUpDatabaseBackupAction(loggedUser, userSid, serverName, databaseName, maxBackupsAmount, scheduleName);
    }

    public IRemoveDatabaseBackupRemoteAction CreateRemoveDatabaseBackup(ulong backupId)
    {
        return new RemoveDatabaseBackupAction(loggedUser, backupId);
    }

    public IUpdateDatabaseBackupRemoteAction CreateUpdateDatabaseBackup(ulong backupId, uint maxBackupLimit)
    {
        return new UpdateDatabaseBackupAction(loggedUser, backupId, maxBackupLimit);
    }

    public IRemoteAction CreateUpdateDbBackupScheduleAction(ulong backupId, string scheduleName)
    {
        // The cast is unchecked by default, so a backupId above long.MaxValue wraps negative; for
        // example 2^63 becomes long.MinValue.
        return new UpdateDbBackupScheduleAction(loggedUser, (long)backupId, scheduleName);
    }

    /// <summary>
    /// Set once by the constructor and shared by every action this factory creates.
    /// </summary>
    readonly AbstractPackageCompressionFeature packageCompressionFeature;
    readonly IStreamDecoratorProviderFactory streamDecoratorProviderFactory;
    readonly ILoggedUserContext loggedUser;
}
