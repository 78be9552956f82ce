using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using AppServer;
using AppServerBridge;
using Xunit;

// Mono reads WCF's configuration without a lock, so two hosts or channels made at once on
// different threads can fail: the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AppServerBridge.Tests
{
    /// <summary>
    /// Hosts the stand-in server in-process on a free loopback port of its own, so no two test
    /// classes share a port.
    /// </summary>
    public class StandInServer : IDisposable
    {
        public readonly int Port;
        public ServiceHost Host;

        public StandInServer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Host = AppServerService.Open(Port);
        }

        /// <summary>
        /// A ComAppServer connected through Set_Appserver, as a COM client joins it.
        /// </summary>
        public ComAppServer Connect()
        {
            var server = new ComAppServer();
            server.Set_Appserver("localhost", Port.ToString());
            return server;
        }

        public ComAppServer LogIn(string user)
        {
            var server = Connect();
            object dataOut;
            string error;
            server.ProgramLogin(new object[] { user, "secret" }, out dataOut, out error);
            return server;
        }

        public void Dispose()
        {
            Host.Close();
        }
    }
}
