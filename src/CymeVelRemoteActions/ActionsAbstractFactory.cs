using System;
using System.Collections.Generic;
using System.IO;
using CymeVelCommon.Paths;
using CymeVelCoreStructure.FunctionalSubsystems;
using CymeVelCoreStructure.FunctionalSubsystems.Crypt;
using CymeVelCoreStructure.RemoteCommunication;
using CymeVelCoreStructure.RemoteCommunication.Actions;
using CymeVelCoreStructure.RemoteCommunication.Actions.Upload;
using CymeVelRemoteActions.RSync.RemoteActions;
using CymeVelRemoteActions.RSync.RemoteActions.Upload;
using RSyncLib.DataPackages;

namespace CymeVelRemoteActions
{
    /// <summary>
    /// Creates the general requests to the storage server.
    /// </summary>
    public sealed class ActionsAbstractFactory : IActionsAbstractFactory
    {
        private readonly global::Utils.ILoggedUserContext context;
        private readonly IStreamDecoratorProviderFactory decorators;
        private readonly AbstractPackageCompressionFeature compression;

        public ActionsAbstractFactory(global::Utils.ILoggedUserContext context, IStreamDecoratorProviderFactory decorators, AbstractPackageCompressionFeature compression)
        {
            this.context = context;
            this.decorators = decorators;
            this.compression = compression;
        }

        public IRemoteAction CreateRemoveAction(List<long> ids)
        {
            return new PackageRemoteAction(context, new RemoveElementsPackage(ids), false);
        }

        public IUploadRemoteAction CreateOverwriteFileRemoteAction(long existingId, DateTime localModificationDate, byte attributes, bool selectedDLRa,
            string contentType, FileStream fileStream, RemoteFileDescription remoteFileDescription)
        {
            remoteFileDescription.CompressPackages = compression.EnsureAvaliability(remoteFileDescription.CompressPackages);
            return new OverwriteFileRemoteAction(context, existingId, localModificationDate, attributes, contentType, fileStream,
                remoteFileDescription, decorators.GetProvider(remoteFileDescription.Encryption));
        }

        public IRemoteAction CreateMakeFoldersAction(CymeVelVisualRemotePath folder)
        {
            return new PackageRemoteAction(context, new StringsRequestPackage(PackageType.MakeFolders, folder.FullPath), false);
        }
    }
}
