namespace CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup
{
    /// <summary>
    /// The SQL Server database backup feature, as handed to crash recovery infos and transfer tasks.
    /// </summary>
    public interface ISQLServerBackupFeature
    {
    }
}
