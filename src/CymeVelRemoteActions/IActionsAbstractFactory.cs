using System;
using System.Collections.Generic;
using System.IO;
using CymeVelCoreStructure.RemoteCommunication;
using CymeVelCoreStructure.RemoteCommunication.Actions;
using CymeVelCoreStructure.RemoteCommunication.Actions.Upload;

namespace CymeVelRemoteActions
{
    /// <summary>
    /// Creates the general requests to the storage server.
    /// </summary>
    public interface IActionsAbstractFactory
    {
        /// <summary>
        /// Creates a request that removes the elements of the given ids.
        /// </summary>
        IRemoteAction CreateRemoveAction(List<long> ids);

        /// <summary>
        /// Creates a request that overwrites the bytes of an existing file.
        /// </summary>
        IUploadRemoteAction CreateOverwriteFileRemoteAction(long existingId, DateTime localModificationDate, byte attributes, bool selectedDLRa,
            string contentType, FileStream fileStream, RemoteFileDescription remoteFileDescription);

        /// <summary>
        /// Creates a request that makes every missing folder of a remote path.
        /// </summary>
        IRemoteAction CreateMakeFoldersAction(CymeVelCommon.Paths.CymeVelVisualRemotePath folder);
    }
}
