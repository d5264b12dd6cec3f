using System;
using System.Collections.Generic;
using CymeVelCoreStructure.FunctionalSubsystems.WorkingCopies;
using CymeVelCoreStructure.HighLevelLogic.GUI;

namespace CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement
{
    /// <summary>
    /// Transfer tasks prepared together; obsolete, and dropped from the statistics, once it holds neither tasks nor preparing handles.
    /// </summary>
    internal sealed class TransferGroup : ITransferGroup
    {
        private readonly UploadTasksStatistics _statistics;
        private readonly List<ITransferTask> _tasks = new List<ITransferTask>();
        private int _preparingHandles;

        public TransferGroup(UploadTasksStatistics statistics, Guid transferGroupId, long? databaseBackupId,
            ISourceConnection sourceConnection, GuiProviderContext guiContext)
        {
            _statistics = statistics;
            TransferGroupId = transferGroupId;
            DatabaseBackupId = databaseBackupId;
            SourceConnection = sourceConnection;
            GuiContext = guiContext;
            Log = new TransferGroupLog();
        }

        public TransferGroupLog Log { get; private set; }

        public Guid TransferGroupId { get; private set; }

        /// <summary>
        /// Server id of the database backup the group uploads for, if any.
        /// </summary>
        public long? DatabaseBackupId { get; private set; }

        public ISourceConnection SourceConnection { get; private set; }

        public GuiProviderContext GuiContext { get; private set; }

        public ITransferGroupPreparingHandle CreatePreparingHandle()
        {
            lock (_statistics)
            {
                _preparingHandles++;
            }
            return new PreparingHandle(this);
        }

        public void OnReportSSNActConfirmed()
        {
        }

        public void CheckGroupObsoletion()
        {
            lock (_statistics)
            {
                if (_preparingHandles == 0 && _tasks.Count == 0)
                {
                    _statistics.RemoveGroup(this);
                }
            }
        }

        public void AddTransferTask(ITransferTask task)
        {
            lock (_statistics)
            {
                _tasks.Add(task);
            }
        }

        public void DeleteTransferTask(Guid taskId)
        {
            lock (_statistics)
            {
                _tasks.RemoveAll(t => t.Id == taskId);
            }
            CheckGroupObsoletion();
        }

        /// <summary>
        /// A preparing handle of the group.
        /// </summary>
        private sealed class PreparingHandle : ITransferGroupPreparingHandle
        {
            private readonly TransferGroup _group;

            public PreparingHandle(TransferGroup group)
            {
                _group = group;
            }

            public void ReleaseHandle()
            {
                lock (_group._statistics)
                {
                    _group._preparingHandles--;
                }
            }
        }
    }
}
