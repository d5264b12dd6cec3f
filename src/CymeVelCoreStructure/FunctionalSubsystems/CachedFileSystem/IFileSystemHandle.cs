using System;

namespace CymeVelCoreStructure.FunctionalSubsystems.CachedFileSystem
{
    /// <summary>
    /// Access to an element of the storage server's file system.
    /// </summary>
    public interface IFileSystemHandle : IDisposable
    {
        /// <summary>
        /// Returns the element.
        /// </summary>
        IFileSystemElement GetElement();
    }
}
