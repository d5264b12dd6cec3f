using CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement;
using CymeVelCoreStructure.HighLevelLogic.GUI;

namespace CymeVelRemoteActions.Utils
{
    /// <summary>
    /// Overwrite decisions of a back end without a front end: the upload task's own decision stands.
    /// </summary>
    public sealed class UploadOverwriteDecisionProvider : IUploadOverwriteDecisionProvider
    {
        public UploadOverwriteDecisionProvider(IGuiDispatcher guiDispatcher)
        {
        }
    }
}
