// Stand-in for the application server behind IAppServerService, which can't be had here: every
// answer is worked out from the call's input or from the state it keeps, so the bridge can be run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using AppServerBridge.ServiceReference;

namespace AppServer
{
    /// <remarks>
    /// Mono hands a FaultException's own message to the client only with exception details on.
    /// </remarks>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        /// <summary>
        /// Applied deltas are held for the whole process, so they outlive a session and a
        /// reconnected client still finds them.
        /// </summary>
        private static readonly Dictionary<string, object> providers = new Dictionary<string, object>();

        private string user;
        private object company;
        private readonly Dictionary<string, int> processes = new Dictionary<string, int>();

        /// <summary>
        /// Hosts the service at net.tcp://localhost:PORT/IAppServerService, as ServiceWrapper
        /// addresses it. Mono lets few sessions in at once by default and frees a dropped one
        /// late, so a server with many clients raises that limit.
        /// </summary>
        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(AppServerService));
            host.Description.Behaviors.Add(new ServiceThrottlingBehavior { MaxConcurrentSessions = 1000 });
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/" + nameof(IAppServerService));
            host.Open();
            return host;
        }

        private void Called(string name, params object[] args)
        {
            Console.WriteLine(name + "(" + string.Join(", ", args.Select(Show)) + ")");
            if (user == null && name != nameof(ProgramLogin) && name != nameof(BuscarFechaServidor))
            {
                throw new FaultException("login required");
            }
        }

        private static string Show(object value)
        {
            var items = value as object[];
            return items != null ? "{ " + string.Join(", ", items.Select(Show)) + " }" : Convert.ToString(value);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Called(nameof(AS_ApplyUpdates), ProviderName, Delta, MaxErrors, OwnerData);
            lock (providers)
            {
                providers[ProviderName] = Delta;
            }
            ErrorCount = 0;
            OwnerData = ProviderName;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Called(nameof(AS_GetRecords), ProviderName, Count, Options, CommandText, Params, OwnerData);
            object records;
            lock (providers)
            {
                if (!providers.TryGetValue(ProviderName, out records))
                {
                    throw new FaultException("no records kept for provider " + ProviderName);
                }
            }
            RecsOut = Params.Length;
            OwnerData = CommandText;
            return records;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Called(nameof(AS_DataRequest), ProviderName, Data);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Called(nameof(AS_GetProviderNames));
            lock (providers)
            {
                return string.Join(",", providers.Keys.OrderBy(name => name));
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Called(nameof(AS_GetParams), ProviderName, OwnerData);
            return ProviderName + ":" + OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Called(nameof(AS_RowRequest), ProviderName, Row, RequestType, OwnerData);
            OwnerData = RequestType;
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Called(nameof(AS_Execute), ProviderName, CommandText, Params, OwnerData);
            Params = ProviderName;
            OwnerData = CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Called(nameof(ProgramLogin), pDataIN);
            pDataOUT = new object[0];
            if (pDataIN == null || pDataIN.Length < 2 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0]))
                || string.IsNullOrEmpty(Convert.ToString(pDataIN[1])))
            {
                pStError = "user and password are required";
                return 1;
            }
            user = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Called(nameof(Generic), pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Called(nameof(BuscarFechaServidor));
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Called(nameof(ActualizarSalidas), pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Called(nameof(BuscarPathProgramaArreglo), pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(program => (object)(pStTipUsua + "/" + pStCodUsua + "/" + program + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Called(nameof(GenerarRMT), pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Called(nameof(AsignaEmpresa), pDataIN);
            company = pDataIN[0];
        }

        /// <summary>
        /// Runs nothing: it answers with the session's company and the SQL it was given.
        /// </summary>
        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Called(nameof(EjecutarSQL), pDataIN);
            pDataOUT = new object[] { company, pDataIN[0] };
            pStError = string.IsNullOrEmpty(Convert.ToString(pDataIN[0])) ? "no SQL given" : "";
            return pStError == "" ? 0 : 1;
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Called(nameof(Procesar), pDataIn);
            processes[Convert.ToString(pDataIn[0])] = 0;
            pDataOut = new object[] { pDataIn[0] };
            pStError = "";
            return 0;
        }

        /// <summary>
        /// Each call on a known process reports one more step done.
        /// </summary>
        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Called(nameof(Progreso), pDataIn);
            string process = Convert.ToString(pDataIn[0]);
            if (!processes.ContainsKey(process))
            {
                pDataOut = new object[0];
                pStError = "unknown process " + process;
                return 1;
            }
            pDataOut = new object[] { process, ++processes[process] };
            pStError = "";
            return 0;
        }
    }
}
