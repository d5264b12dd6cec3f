using System;
using System.IO;
using CymeVelCoreStructure.FunctionalSubsystems.Crypt;
using CymeVelCoreStructure.RemoteCommunication;
using RSyncLib.DataPackages.InitTaskPackages;
using RSyncLib.DataPackages.InitTaskPackages.UploadElementPackages;

namespace CymeVelRemoteActions.RSync.RemoteActions.Upload
{
    /// <summary>
    /// Overwrites the bytes of an existing file on the storage server.
    /// </summary>
    internal sealed class OverwriteFileRemoteAction : AddFileRemoteAction
    {
        public OverwriteFileRemoteAction(global::Utils.ILoggedUserContext loggedUserContext, long existingId, DateTime localModificationDate, byte attributes,
            string contentType, FileStream fileStream, RemoteFileDescription remoteFileDescription, StreamDecoratorProvider streamDecoratorProvider)
            : base(loggedUserContext, existingId, null, localModificationDate, attributes, false, contentType, fileStream, remoteFileDescription, streamDecoratorProvider)
        {
        }

        protected override UploadRequestPackage GenerateInitPackage()
        {
            return new OverwriteFilePackage(ParentId, _localModificationDate, _attributes, _contentType, (byte)RemoteFileDescription.Encryption);
        }
    }
}
