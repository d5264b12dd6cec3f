namespace CymeVelCoreStructure.FunctionalSubsystems.TransferTasksManagement
{
    /// <summary>
    /// Decides whether an upload may overwrite a file that exists on the server.
    /// </summary>
    public interface IUploadOverwriteDecisionProvider
    {
    }
}
