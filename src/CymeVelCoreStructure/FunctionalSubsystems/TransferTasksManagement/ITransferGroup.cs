using System;
using CymeVelCoreStructure.FunctionalSubsystems.WorkingCopies;
using CymeVelCoreStructure.HighLevelLogic.GUI;

namespace CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement
{
    /// <summary>
    /// Transfer tasks prepared together, with their log.
    /// </summary>
    public interface ITransferGroup
    {
        /// <summary>
        /// The group's event log.
        /// </summary>
        TransferGroupLog Log { get; }

        /// <summary>
        /// Identifier of the group.
        /// </summary>
        Guid TransferGroupId { get; }

        /// <summary>
        /// Access to the group's local files.
        /// </summary>
        ISourceConnection SourceConnection { get; }

        /// <summary>
        /// The GUI context the group reports to.
        /// </summary>
        GuiProviderContext GuiContext { get; }

        /// <summary>
        /// Keeps the group alive until the handle is released.
        /// </summary>
        ITransferGroupPreparingHandle CreatePreparingHandle();

        /// <summary>
        /// Called when the work of the group is confirmed.
        /// </summary>
        void OnReportSSNActConfirmed();

        /// <summary>
        /// Drops the group once it holds neither tasks nor preparing handles.
        /// </summary>
        void CheckGroupObsoletion();

        /// <summary>
        /// Adds a task to the group.
        /// </summary>
        void AddTransferTask(ITransferTask task);

        /// <summary>
        /// Removes a task from the group.
        /// </summary>
        void DeleteTransferTask(Guid taskId);
    }
}
