using System;
using System.IO;
using CymeVelCoreStructure.FunctionalSubsystems.Crypt;
using CymeVelCoreStructure.RemoteCommunication;
using CymeVelCoreStructure.RemoteCommunication.Actions.Upload;
using RSyncLib;
using RSyncLib.DataPackages.InitTaskPackages;

namespace CymeVelRemoteActions.RSync.RemoteActions.Upload
{
    /// <summary>
    /// Uploads a file: the init package, then the file's bytes through the stream decorator as data packages.
    /// </summary>
    internal abstract class AddFileRemoteAction : RSyncRemoteAction, IAddRemoteAction
    {
        protected readonly DateTime _localModificationDate;
        protected readonly byte _attributes;
        protected readonly string _contentType;
        private readonly FileStream fileStream;
        private readonly StreamDecoratorProvider streamDecoratorProvider;

        protected AddFileRemoteAction(global::Utils.ILoggedUserContext loggedUserContext, long parentId, string fileName, DateTime localModificationDate,
            byte attributes, bool selectedDLRa, string contentType, FileStream fileStream, RemoteFileDescription remoteFileDescription,
            StreamDecoratorProvider streamDecoratorProvider)
            : base(loggedUserContext)
        {
            ParentId = parentId;
            FileName = fileName;
            FileSize = fileStream.Length;
            _localModificationDate = localModificationDate;
            _attributes = attributes;
            _contentType = contentType;
            this.fileStream = fileStream;
            RemoteFileDescription = remoteFileDescription;
            this.streamDecoratorProvider = streamDecoratorProvider;
        }

        /// <summary>
        /// Id of the target folder (or of the file overwritten).
        /// </summary>
        protected long ParentId { get; private set; }

        /// <summary>
        /// Name of the file on the server.
        /// </summary>
        protected string FileName { get; private set; }

        /// <summary>
        /// Size of the local file.
        /// </summary>
        protected long FileSize { get; private set; }

        /// <summary>
        /// How the bytes travel.
        /// </summary>
        protected RemoteFileDescription RemoteFileDescription { get; private set; }

        /// <summary>
        /// Creates the package that starts the upload.
        /// </summary>
        protected abstract UploadRequestPackage GenerateInitPackage();

        protected override void ProceedRequestInternal(PackageOrientedStream pOS)
        {
            pOS.SendPackage(GenerateInitPackage());
            var data = new FileDataStream(pOS, RemoteFileDescription.CompressPackages);
            using (Stream target = streamDecoratorProvider.Decorate(data))
            {
                fileStream.CopyTo(target);
            }
            data.Complete();
        }

        public override void Dispose()
        {
            fileStream.Dispose();
        }
    }
}
