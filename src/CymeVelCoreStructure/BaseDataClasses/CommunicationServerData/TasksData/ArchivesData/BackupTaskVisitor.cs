using CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup;

namespace CymeVelCoreStructure.BaseDataClasses.CommunicationServerData.TasksData.ArchivesData
{
    /// <summary>
    /// Visits backup tasks.
    /// </summary>
    public abstract class BackupTaskVisitor
    {
        public abstract bool Visit(IDatabaseBackupTask task);
    }
}
