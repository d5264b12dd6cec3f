using System.IO;
using System.Net.Sockets;
using CymeVelCoreStructure.RemoteCommunication.Actions;
using CymeVelCoreStructure.RemoteCommunication.Exceptions.RSyncExceptions;
using RSyncLib;

namespace CymeVelCoreStructure.RemoteCommunication.RSync
{
    /// <summary>
    /// Connects to the storage server over TCP, one connection a session; a failed connection is an <see cref="RSyncServerInternalException"/>.
    /// </summary>
    public sealed class RSyncConnector : IRSyncConnector
    {
        private readonly string host;
        private readonly int port;

        public RSyncConnector(string host, int port)
        {
            this.host = host;
            this.port = port;
        }

        public IActionSession CreateSingleActionSession()
        {
            try
            {
                return new SingleActionSession(new TcpClient(host, port));
            }
            catch (SocketException ex)
            {
                throw new RSyncServerInternalException(ex);
            }
        }

        /// <summary>
        /// A session over one TCP connection.
        /// </summary>
        private sealed class SingleActionSession : IActionSession
        {
            private readonly TcpClient client;

            public SingleActionSession(TcpClient client)
            {
                this.client = client;
            }

            public void PerformAction(IRemoteAction action)
            {
                try
                {
                    action.Perform(new PackageOrientedStream(client.GetStream()));
                }
                catch (IOException ex)
                {
                    throw new RSyncServerInternalException(ex);
                }
            }

            public void Dispose()
            {
                client.Dispose();
            }
        }
    }
}
