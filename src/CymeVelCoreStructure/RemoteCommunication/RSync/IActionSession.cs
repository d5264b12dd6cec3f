using System;
using CymeVelCoreStructure.RemoteCommunication.Actions;

namespace CymeVelCoreStructure.RemoteCommunication.RSync
{
    /// <summary>
    /// Connection to the storage server that performs actions.
    /// </summary>
    public interface IActionSession : IDisposable
    {
        /// <summary>
        /// Performs an action; a server error is thrown as its exception.
        /// </summary>
        void PerformAction(IRemoteAction action);
    }
}
