using System;
using System.Runtime.InteropServices;
using AppServer;
using Xunit;

namespace AppServerBridge.Tests
{
    /// <summary>
    /// Each test restarts its own stand-in server, as a server that drops its sessions.
    /// </summary>
    public class ReconnectTests : IDisposable
    {
        private readonly StandInServer server = new StandInServer();

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// Closing the host ends its sessions, and the new host listens on the same port, so the
        /// client's address stays valid.
        /// </summary>
        private void Restart()
        {
            server.Host.Close();
            server.Host = AppServerService.Open(server.Port);
        }

        [Fact]
        public void AfterARestartACallReconnectsAndReplaysTheLogin()
        {
            var com = server.LogIn("ana");
            int errorCount, recsOut;
            object owner = "", parameters = 1;
            com.AS_ApplyUpdates("Restarted", new byte[] { 7 }, 0, out errorCount, ref owner);
            Restart();
            Assert.Equal(new byte[] { 7 }, com.AS_GetRecords("Restarted", -1, out recsOut, 0, "", ref parameters, ref owner));
            com.Dispose();
        }

        [Fact]
        public void AReplayedLoginThatIsRefusedRaisesItsText()
        {
            // An empty user makes ProgramLogin return 1 with this text rather than throw, so LogIn
            // still hands back the client.
            using (var com = server.LogIn(""))
            {
                object dataOut;
                string error;
                Restart();
                var ex = Assert.Throws<COMException>(() => com.Progreso(new object[] { "P1" }, out dataOut, out error));
                Assert.Equal("user and password are required", ex.Message);
            }
        }

        [Fact]
        public void ACallThatDoesNotReconnectWordsTheTimeoutAsTheCodeDoes()
        {
            using (var com = server.LogIn("ana"))
            {
                Restart();
                var ex = Assert.Throws<COMException>(() => com.AS_GetProviderNames());
                Assert.StartsWith("System.TimeoutException", ex.Message);
            }
        }
    }
}
