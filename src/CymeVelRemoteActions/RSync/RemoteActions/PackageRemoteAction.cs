using RSyncLib;
using RSyncLib.DataPackages;

namespace CymeVelRemoteActions.RSync.RemoteActions
{
    /// <summary>
    /// Request of one package; a query reads the number the server answers.
    /// </summary>
    internal sealed class PackageRemoteAction : RSyncRemoteAction
    {
        private readonly DataPackage request;
        private readonly bool answersNumber;

        public PackageRemoteAction(global::Utils.ILoggedUserContext loggedUserContext, DataPackage request, bool answersNumber)
            : base(loggedUserContext)
        {
            this.request = request;
            this.answersNumber = answersNumber;
        }

        /// <summary>
        /// The number the server answered.
        /// </summary>
        public long Number { get; private set; }

        protected override void ProceedRequestInternal(PackageOrientedStream pOS)
        {
            pOS.SendPackage(request);
            if (answersNumber)
            {
                Number = new NumberValuePackage(pOS.ReadPackage()).Value;
            }
        }
    }
}
