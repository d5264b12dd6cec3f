namespace CymeVelCoreStructure.FunctionalSubsystems.DatabaseBackup
{
    /// <summary>
    /// Kind of a database backup; the upper-case names are aliases.
    /// </summary>
    public enum DBBackupType
    {
        Full = 0,
        FULL = Full,
        Diffrential = 1,
        DIFF = Diffrential
    }
}
