using System;
using System.Collections.Generic;
using CymeVelCoreStructure.FunctionalSubsystems.WorkingCopies;
using CymeVelCoreStructure.HighLevelLogic.GUI;

namespace CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement
{
    /// <summary>
    /// Keeps the live transfer groups; the groups lock on it.
    /// </summary>
    public sealed class UploadTasksStatistics : IUploadTasksStatistics
    {
        private readonly List<TransferGroup> _groups = new List<TransferGroup>();

        public ITransferGroup FindDbTransferGroup(long databaseBackupId, out ITransferGroupPreparingHandle preparingHandle)
        {
            lock (this)
            {
                TransferGroup group = _groups.Find(g => g.DatabaseBackupId == databaseBackupId);
                preparingHandle = group == null ? null : group.CreatePreparingHandle();
                return group;
            }
        }

        public ITransferGroup CreateDbTransferGroup(long databaseBackupId, ISourceConnection sourceConnection, GuiProviderContext guiContext)
        {
            return AddGroup(Guid.NewGuid(), databaseBackupId, sourceConnection, guiContext);
        }

        public ITransferGroup CreateDbTransferGroup(Guid transferGroupId, long databaseBackupId, ISourceConnection sourceConnection, GuiProviderContext guiContext)
        {
            return AddGroup(transferGroupId, databaseBackupId, sourceConnection, guiContext);
        }

        public ITransferGroup CreateTransferGroup(ISourceConnection sourceConnection, GuiProviderContext guiContext)
        {
            return AddGroup(Guid.NewGuid(), null, sourceConnection, guiContext);
        }

        internal void RemoveGroup(TransferGroup group)
        {
            lock (this)
            {
                _groups.Remove(group);
            }
        }

        private ITransferGroup AddGroup(Guid transferGroupId, long? databaseBackupId, ISourceConnection sourceConnection, GuiProviderContext guiContext)
        {
            TransferGroup group = new TransferGroup(this, transferGroupId, databaseBackupId, sourceConnection, guiContext);
            lock (this)
            {
                _groups.Add(group);
            }
            return group;
        }
    }
}
