/*
 * Each call of ComAppServer is checked against the StandInServer fixture, covering both the values
 * it passes on and how it converts its arguments. Connect gives a session that is not logged in,
 * and LogIn gives one that is. Every test disposes its session through using. The checks show that
 * scalars and DBNull arrive at the server as single items and a null string arrives as "". Server
 * faults come back as COMException. Some calls rely on state kept in the session, so AsignaEmpresa
 * must come before EjecutarSQL and Procesar before Progreso.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace AppServerBridge.Tests
{
    /// <summary>
    /// One test for each call or group of calls of the bridge, each through a ComAppServer
    /// connected to the stand-in server.
    /// </summary>
    public class ComAppServerTests : IClassFixture<StandInServer>
    {
        /// <summary>
        /// xunit hands the same fixture instance to every test in this class, so anything it keeps
        /// lives across tests.
        /// </summary>
        private readonly StandInServer server;

        public ComAppServerTests(StandInServer server)
        {
            this.server = server;
        }

        [Fact]
        public void ConnectsAndDisposeClosesTheChannel()
        {
            var com = server.Connect();
            // The server's date must be within one minute of the local clock, on either side.
            Assert.True(Math.Abs((com.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
            com.Dispose();
            // After Dispose, a call does not throw ObjectDisposedException itself. It arrives as a
            // COMException whose message names that exception.
            var ex = Assert.Throws<COMException>(() => com.BuscarFechaServidor());
            Assert.Contains("ObjectDisposedException", ex.Message);
        }

        [Fact]
        public void LogInGivesTheServersAnswerAndARefusalGivesOneAndItsText()
        {
            object dataOut;
            string error;
            using (var com = server.Connect())
            {
                // A result of 0 means accepted. The server echoes the user back as a one-item
                // array, and error comes back as "" rather than null.
                Assert.Equal(0, com.ProgramLogin(new object[] { "ana", "secret" }, out dataOut, out error));
                Assert.Equal(new object[] { "ana" }, dataOut);
                Assert.Equal("", error);
            }
            using (var com = server.Connect())
            {
                // A new session is opened for the refusal, so it runs on a connection that has not
                // logged in. An empty password gives 1 and the server's text.
                Assert.Equal(1, com.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
                Assert.Equal("user and password are required", error);
            }
        }

        [Fact]
        public void AppliedUpdatesAreListedAndFetched()
        {
            using (var com = server.LogIn("ana"))
            {
                int errorCount, recsOut;
                object owner = "o", parameters = 5;
                // AS_ApplyUpdates returns DBNull.Value, not null, and puts the provider name into
                // OwnerData.
                Assert.Equal(DBNull.Value, com.AS_ApplyUpdates("Clients", new byte[] { 1, 2 }, 0, out errorCount, ref owner));
                Assert.Equal(0, errorCount);
                Assert.Equal("Clients", owner);
                // The provider names come back as one comma-separated string, so it is split
                // before looking for the provider that was just applied.
                Assert.Contains("Clients", ((string)com.AS_GetProviderNames()).Split(','));

                // A null CommandText reaches the server as "", which it hands back in OwnerData; the
                // scalar 5 reaches it as one item.
                Assert.Equal(new byte[] { 1, 2 }, com.AS_GetRecords("Clients", -1, out recsOut, 0, null, ref parameters, ref owner));
                Assert.Equal(1, recsOut);
                Assert.Equal("", owner);
                Assert.Equal("", parameters);

                // RecsOut counts the items that reach the server, so two items give 2.
                parameters = new object[] { 1, 2 };
                com.AS_GetRecords("Clients", -1, out recsOut, 0, "", ref parameters, ref owner);
                Assert.Equal(2, recsOut);
                // DBNull counts as one item, the same as a scalar, and Params comes back as "".
                parameters = DBNull.Value;
                com.AS_GetRecords("Clients", -1, out recsOut, 0, "", ref parameters, ref owner);
                Assert.Equal(1, recsOut);
                Assert.Equal("", parameters);

                owner = "x";
                // The provider name and OwnerData are joined with a colon, so "Clients" and "x"
                // give "Clients:x".
                Assert.Equal("Clients:x", com.AS_GetParams("Clients", ref owner));
            }
        }

        [Fact]
        public void RowDataAndExecuteRequestsGiveTheServersAnswer()
        {
            using (var com = server.LogIn("ana"))
            {
                object owner = "o", parameters = "p";
                // The row is echoed back, and OwnerData receives the RequestType, which is 3 here.
                Assert.Equal("row", com.AS_RowRequest("Clients", "row", 3, ref owner));
                Assert.Equal(3, owner);
                // The array items are joined with commas. DBNull arrives as one empty item, so the
                // join is "".
                Assert.Equal("a,b", com.AS_DataRequest("Clients", new object[] { "a", "b" }));
                Assert.Equal("", com.AS_DataRequest("Clients", DBNull.Value));
                // The values cross over: Params receives the provider name and OwnerData receives
                // the command text.
                com.AS_Execute("Clients", "DELETE", ref parameters, ref owner);
                Assert.Equal("Clients", parameters);
                Assert.Equal("DELETE", owner);
            }
        }

        [Fact]
        public void GenericGivesTheServersResultAndDBNullGoesAsOneEmptyItem()
        {
            using (var com = server.LogIn("ana"))
            {
                object dataOut;
                // Generic returns the number of items and echoes them. DBNull becomes the single
                // item "", so the count is 1.
                Assert.Equal(2, com.Generic(new object[] { "x", "y" }, out dataOut));
                Assert.Equal(new object[] { "x", "y" }, dataOut);
                Assert.Equal(1, com.Generic(DBNull.Value, out dataOut));
                Assert.Equal(new object[] { "" }, dataOut);
            }
        }

        [Fact]
        public void ProgramCallsReachTheServer()
        {
            using (var com = server.LogIn("ana"))
            {
                object dataOut;
                // ActualizarSalidas returns nothing, so the only check is that it does not throw.
                com.ActualizarSalidas("PRG01");
                com.BuscarPathProgramaArreglo(new object[] { "PRG01", "PRG02" }, "p", "A", "ana", out dataOut);
                // Each program becomes Path/User/Program?Params, so "A", the user, "PRG01" and "p"
                // give "A/<user>/PRG01?p".
                Assert.Equal(new object[] { "A/ana/PRG01?p", "A/ana/PRG02?p" }, dataOut);
                // GenerarRMT returns the number of items it receives.
                Assert.Equal(3, com.GenerarRMT(new object[] { 1, 2, 3 }));

                // A scalar program name in place of an array fails the cast. The failure arrives
                // as a COMException whose message begins with the full exception type name.
                var ex = Assert.Throws<COMException>(
                    () => com.BuscarPathProgramaArreglo("PRG01", "p", "A", "ana", out dataOut));
                Assert.StartsWith("System.InvalidCastException", ex.Message);
            }
        }

        [Fact]
        public void TheCompanyReachesTheSessionThatRunsTheSql()
        {
            using (var com = server.LogIn("ana"))
            {
                object dataOut;
                string error;
                // The company is kept on the session, and EjecutarSQL returns it ahead of the SQL
                // text.
                com.AsignaEmpresa(new object[] { "EMP01" });
                Assert.Equal(0, com.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                Assert.Equal(new object[] { "EMP01", "SELECT 1" }, dataOut);
                // Empty SQL is refused with 1 and the server's text instead of an exception.
                Assert.Equal(1, com.EjecutarSQL(new object[] { "" }, out dataOut, out error));
                Assert.Equal("no SQL given", error);
            }
        }

        [Fact]
        public void AProcessStartedIsFollowedAndAnUnknownOneIsRefused()
        {
            using (var com = server.LogIn("ana"))
            {
                object dataOut;
                string error;
                // Procesar records P1 in the session. Progreso then reports it together with its
                // progress value of 1, while P2 was never started and is refused.
                Assert.Equal(0, com.Procesar(new object[] { "P1" }, out dataOut, out error));
                Assert.Equal(new object[] { "P1" }, dataOut);
                Assert.Equal(0, com.Progreso(new object[] { "P1" }, out dataOut, out error));
                Assert.Equal(new object[] { "P1", 1 }, dataOut);
                Assert.Equal(1, com.Progreso(new object[] { "P2" }, out dataOut, out error));
                Assert.Equal("unknown process P2", error);
            }
        }

        [Fact]
        public void ServerFaultsBecomeCOMExceptionsWithTheServersMessage()
        {
            int recsOut;
            object owner = "", parameters = "";
            using (var com = server.LogIn("ana"))
            {
                var ex = Assert.Throws<COMException>(
                    () => com.AS_GetRecords("Nobody", -1, out recsOut, 0, "", ref parameters, ref owner));
                // The message is the server's text exactly, with no type-name prefix, unlike the
                // cast failure above.
                Assert.Equal("no records kept for provider Nobody", ex.Message);
            }
            using (var com = server.Connect())
            {
                // Without a login, the server refuses the call and its text arrives as the
                // message.
                var ex = Assert.Throws<COMException>(() => com.ActualizarSalidas("PRG01"));
                Assert.Equal("login required", ex.Message);
            }
        }

        [Fact]
        public void ConversionErrorsAreWordedAsTheCodeWordsThem()
        {
            using (var com = server.LogIn("ana"))
            {
                object dataOut;
                string error;
                // A plain string where AS_DataRequest expects an array throws InvalidCastException
                // directly, not wrapped in a COMException.
                Assert.Throws<InvalidCastException>(() => com.AS_DataRequest("Clients", "a"));
                // ProgramLogin with a string instead of an array does arrive as a COMException,
                // and its message does not name InvalidCastException.
                var ex = Assert.Throws<COMException>(() => com.ProgramLogin("ana", out dataOut, out error));
                Assert.DoesNotContain("InvalidCastException", ex.Message);
            }
        }
    }
}
