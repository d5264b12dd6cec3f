using CymeVelCoreStructure.RemoteCommunication.Actions;
using RSyncLib;

namespace CymeVelRemoteActions.RSync.RemoteActions
{
    /// <summary>
    /// Request of the RSync protocol: its packages, then the server's closing answer.
    /// </summary>
    internal abstract class RSyncRemoteAction : IRemoteAction
    {
        protected RSyncRemoteAction(global::Utils.ILoggedUserContext loggedUserContext)
        {
        }

        public void Perform(PackageOrientedStream pOS)
        {
            ProceedRequestInternal(pOS);
            pOS.ReadPackage();
        }

        /// <summary>
        /// Sends the request and reads the answers it expects before the closing one.
        /// </summary>
        protected abstract void ProceedRequestInternal(PackageOrientedStream pOS);

        public virtual void Dispose()
        {
        }
    }
}
