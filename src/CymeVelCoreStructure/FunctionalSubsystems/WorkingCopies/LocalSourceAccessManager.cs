using System.IO;
using CymeVelCommon.Paths;

namespace CymeVelCoreStructure.FunctionalSubsystems.WorkingCopies
{
    /// <summary>
    /// Access to the files of the local disk.
    /// </summary>
    public sealed class LocalSourceAccessManager : ISourceAccessManager, ISourceConnection
    {
        public ISourceConnection CreateConnection(CymeVelLocalPath root)
        {
            return this;
        }

        public IFSInfo GetInfo(CymeVelLocalPath path)
        {
            return new FSInfo(path, new FileInfo(path.FullPath).Length);
        }

        public bool Exists(CymeVelLocalPath path)
        {
            return File.Exists(path.FullPath);
        }

        /// <summary>
        /// Description of a local file taken when it was asked for.
        /// </summary>
        private sealed class FSInfo : IFSInfo
        {
            public FSInfo(CymeVelLocalPath localPath, long size)
            {
                LocalPath = localPath;
                Size = size;
            }

            public CymeVelLocalPath LocalPath { get; private set; }

            public long Size { get; private set; }
        }
    }
}
