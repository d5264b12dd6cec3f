using System;
using CymeVelCoreStructure.FunctionalSubsystems.WorkingCopies;
using CymeVelCoreStructure.HighLevelLogic.GUI;

namespace CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement
{
    /// <summary>
    /// Keeps the live transfer groups.
    /// </summary>
    public interface IUploadTasksStatistics
    {
        /// <summary>
        /// Finds the live group of a database backup and takes a preparing handle on it; null if none.
        /// </summary>
        ITransferGroup FindDbTransferGroup(long databaseBackupId, out ITransferGroupPreparingHandle preparingHandle);

        /// <summary>
        /// Creates a group for a database backup.
        /// </summary>
        ITransferGroup CreateDbTransferGroup(long databaseBackupId, ISourceConnection sourceConnection, GuiProviderContext guiContext);

        /// <summary>
        /// Creates a group for a database backup under a known group id.
        /// </summary>
        ITransferGroup CreateDbTransferGroup(Guid transferGroupId, long databaseBackupId, ISourceConnection sourceConnection, GuiProviderContext guiContext);

        /// <summary>
        /// Creates a group.
        /// </summary>
        ITransferGroup CreateTransferGroup(ISourceConnection sourceConnection, GuiProviderContext guiContext);
    }
}
