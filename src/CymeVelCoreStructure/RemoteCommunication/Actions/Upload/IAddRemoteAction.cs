namespace CymeVelCoreStructure.RemoteCommunication.Actions.Upload
{
    /// <summary>
    /// Request that adds a new file on the storage server.
    /// </summary>
    public interface IAddRemoteAction : IUploadRemoteAction
    {
    }
}
