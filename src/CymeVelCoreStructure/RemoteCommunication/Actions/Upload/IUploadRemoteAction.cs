namespace CymeVelCoreStructure.RemoteCommunication.Actions.Upload
{
    /// <summary>
    /// Request that sends a file's bytes to the storage server.
    /// </summary>
    public interface IUploadRemoteAction : IRemoteAction
    {
    }
}
