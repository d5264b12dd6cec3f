using System.Net.Sockets;
using CymeVelCoreStructure.RemoteCommunication.Actions;
using RSyncLib;

namespace CymeVelCoreStructure.RemoteCommunication.RSync
{
    /// <summary>
    /// Connects to the storage server over TCP, one connection a session.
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
            return new SingleActionSession(new TcpClient(host, port));
        }

        private sealed class SingleActionSession : IActionSession
        {
            private readonly TcpClient client;

            public SingleActionSession(TcpClient client)
            {
                this.client = client;
            }

            public void PerformAction(IRemoteAction action)
            {
                action.Perform(new PackageOrientedStream(client.GetStream()));
            }

            public void Dispose()
            {
                client.Dispose();
            }
        }
    }
}
