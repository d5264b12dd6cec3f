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
    public DatabaseBackupActionFactory(ILoggedUserContext loggedUser, IStreamDecoratorProviderFactory streamDecoratorProviderFactory, AbstractPackageCompressionFeature PackageCompressionFeature)
    {
        this.streamDecoratorProviderFactory = streamDecoratorProviderFactory;
        packageCompressionFeature = PackageCompressionFeature;
        this.loggedUser = loggedUser;
    }
    
    public IAddRemoteAction CreateAddDatabaseBackupAction(long dbId, string databaseName, long backupSize, 
        DateTime backupCreationTime, byte backupType, string recoveryModel, FileStream backupFileStream,
        RemoteFileDescription description, long partSize, string sessionGuid, DBBackupType backupStrategyType)
    {
        description.CompressPackages = packageCompressionFeature.EnsureAvaliability(true);

        return new AddDatabaseBackupFileAction(loggedUser, dbId, databaseName,
            backupCreationTime, backupType, recoveryModel, backupFileStream, description,
            streamDecoratorProviderFactory.GetProvider(description.Encryption), partSize, sessionGuid,
            backupStrategyType);
    }

    public ISetUpDatabaseBackupRemoteAction CreateSetUpDatabaseBackup(string serverName, string login, string password, uint sheduleId, string targetPath)
    {
        return new SetUpDatabaseBackupAction(loggedUser, serverName, login, password, sheduleId, targetPath);
    }

    public IRemoveDatabaseBackupRemoteAction CreateRemoveDatabaseBackup(ulong serverTaskId)
    {
        return new RemoveDatabaseBackupAction(loggedUser, serverTaskId);
    }

    public IUpdateDatabaseBackupRemoteAction CreateUpdateDatabaseBackup(ulong serverTaskId, uint backupFlags)
    {
        return new UpdateDatabaseBackupAction(loggedUser, serverTaskId, backupFlags);
    }

    public IRemoteAction CreateUpdateDbBackupScheduleAction(ulong serverTaskId, string schedule)
    {
        return new UpdateDbBackupScheduleAction(loggedUser, (long)serverTaskId, schedule);
    }

    readonly AbstractPackageCompressionFeature packageCompressionFeature;
    readonly IStreamDecoratorProviderFactory streamDecoratorProviderFactory;
    readonly ILoggedUserContext loggedUser;
}
