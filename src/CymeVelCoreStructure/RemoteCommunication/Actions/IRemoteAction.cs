using System;
using RSyncLib;

namespace CymeVelCoreStructure.RemoteCommunication.Actions
{
    /// <summary>
    /// Request to the storage server, performed through a session.
    /// </summary>
    public interface IRemoteAction : IDisposable
    {
        /// <summary>
        /// Sends the request through <paramref name="pOS"/> and reads its answer.
        /// </summary>
        void Perform(PackageOrientedStream pOS);
    }
}
