// Does what a COM client does: creates ComAppServer, connects, logs in, then makes each call once.
// Usage: Example.exe HOST PORT USER PASSWORD
using System;
using System.Runtime.InteropServices;
using AppServerBridge;

namespace Example
{
    /// <summary>
    /// Main reads args[0] to args[3] without checking how many arguments were given, so a missing
    /// HOST, PORT, USER or PASSWORD ends the run with IndexOutOfRangeException. The order is fixed:
    /// Set_Appserver first, then ProgramLogin, then every other call.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var server = new ComAppServer();
            server.Set_Appserver(args[0], args[1]);
            // ownerData and parameters are reused by every call that takes them by ref, so each
            // call starts from whatever the previous call left in them. parameters starts as the
            // scalar 5 and not as an array.
            object dataOut, ownerData = "owner", parameters = 5;
            string error;
            // The user and password go to ProgramLogin as a two-item object array, user first.
            int result = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + result + " " + Show(dataOut) + " " + error);

            int errorCount, recsOut;
            object applied = server.AS_ApplyUpdates("Clientes", new byte[] { 1, 2, 3 }, 0, out errorCount, ref ownerData);
            Console.WriteLine("AS_ApplyUpdates: " + Show(applied) + " errors " + errorCount + " owner " + ownerData);
            Console.WriteLine("AS_GetProviderNames: " + server.AS_GetProviderNames());
            // A null CommandText is passed here on purpose. parameters may come back as a
            // different value from the 5 it held before the call.
            object records = server.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + Show(records) + " recs " + recsOut + " params '" + parameters + "'");
            Console.WriteLine("AS_GetParams: " + server.AS_GetParams("Clientes", ref ownerData));
            Console.WriteLine("AS_RowRequest: " + server.AS_RowRequest("Clientes", "row 1", 2, ref ownerData) + " owner " + ownerData);
            Console.WriteLine("AS_DataRequest: " + server.AS_DataRequest("Clientes", new object[] { "a", "b" }));
            // parameters is set again before AS_Execute because AS_GetRecords may have replaced
            // it.
            parameters = "p";
            server.AS_Execute("Clientes", "DELETE", ref parameters, ref ownerData);
            Console.WriteLine("AS_Execute: params " + parameters + " owner " + ownerData);

            result = server.Generic(new object[] { "x", "y" }, out dataOut);
            Console.WriteLine("Generic: " + result + " " + Show(dataOut));
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            server.ActualizarSalidas("PRG01");
            Console.WriteLine("ActualizarSalidas: done");
            server.BuscarPathProgramaArreglo(new object[] { "PRG01", "PRG02" }, "p=1", "A", args[2], out dataOut);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Show(dataOut));
            Console.WriteLine("GenerarRMT: " + server.GenerarRMT(new object[] { "2026", "12" }));
            server.AsignaEmpresa(new object[] { "EMP01" });
            Console.WriteLine("AsignaEmpresa: done");
            result = server.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + result + " " + Show(dataOut) + " " + error);
            result = server.Procesar(new object[] { "P1" }, out dataOut, out error);
            Console.WriteLine("Procesar: " + result + " " + Show(dataOut) + " " + error);
            result = server.Progreso(new object[] { "P1" }, out dataOut, out error);
            Console.WriteLine("Progreso: " + result + " " + Show(dataOut) + " " + error);
            // "Nadie" is used to make the server fail. Only a COMException is caught, so any other
            // exception ends Main.
            try
            {
                server.AS_GetRecords("Nadie", -1, out recsOut, 0, "", ref parameters, ref ownerData);
            }
            catch (COMException ex)
            {
                Console.WriteLine("server fault: " + ex.Message);
            }
            // Dispose has no using or finally around it, so it only runs if nothing before it
            // threw.
            server.Dispose();
        }

        /// <summary>
        /// Show joins an object[] inside braces, so { "x", "y" } becomes "{ x, y }". A byte[]
        /// becomes hyphenated hex, so { 1, 2, 3 } becomes "01-02-03". Any other value goes through
        /// Convert.ToString, which gives "" for null.
        /// </summary>
        private static string Show(object value)
        {
            var items = value as object[];
            var bytes = value as byte[];
            return items != null ? "{ " + string.Join(", ", items) + " }"
                : bytes != null ? BitConverter.ToString(bytes) : Convert.ToString(value);
        }
    }
}
