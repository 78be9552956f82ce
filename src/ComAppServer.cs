/*
 * Exposes a session-based WCF service to COM clients. Each public method forwards to the channel
 * held in com, first turning COM variants such as DBNull or a lone value into the object arrays
 * the service contract expects, and turns failures into COMException so the caller gets an HRESULT
 * with a message. Set_Appserver must run first, since com starts null, and ProgramLogin should
 * follow because it stores the login input. Those stored values let InicializaServer rebuild the
 * channel and log in again, after which several methods repeat the failed call once. Dispose
 * closes or aborts the channel.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;


namespace AppServerBridge
{
    /// <summary>
    /// COM clients find and create the class through the fixed GUID and ProgId, so changing either
    /// affects clients that reference them. AutoDual also generates a class interface that exposes
    /// the public members in declaration order, so reordering or inserting public members changes
    /// that layout for early-bound clients.
    /// </summary>
    [Guid("D3362E18-6719-45B0-85FA-8C31F2FE577F")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    [ProgId("TordeRex.GalvaNix")]
    public class ComAppServer : IComAppServer, Midas.IAppServer, IDisposable
    {

        /// <summary>
        /// Sends a change packet to the named provider. A communication error or a timeout triggers
        /// one reconnect and login, and then the same call is sent again with the same Delta and
        /// OwnerData.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object objReturned;

            try
            {
                objReturned = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is returned as DBNull, which COM interop marshals as a Null
                // variant rather than Empty.
                if (objReturned == null)
                    return System.DBNull.Value;

                return objReturned;

            }
            catch (FaultException exFx)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // above that one. A fault reported by the service then goes back to the caller as
                // its message alone, without a reconnect.
                throw new COMException(exFx.Message);
            }
            catch (CommunicationException)
            {
                // The retry runs inside the catch block. If the reconnect or the second call
                // throws, that exception leaves the method as it is, because the later catch
                // clauses of this try do not cover it.
                InicializaServer();
                objReturned = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (objReturned == null)
                    return System.DBNull.Value;

                return objReturned;
            }
            catch (TimeoutException)
            {
                // Unlike most methods here, a timeout also triggers a reconnect and one repeated
                // call.
                InicializaServer();
                objReturned = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (objReturned == null)
                    return System.DBNull.Value;

                return objReturned;
            }
            catch (Exception ex)
            {
                // The type name is joined to the message with no separator, for example
                // System.InvalidCastException followed directly by the message text.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments before the call: a null CommandText becomes an empty
        /// string, and Params is always sent as an array. An object array passes through unchanged,
        /// DBNull becomes {""}, and any other single value, such as 5, becomes {5}.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options,
            string CommandText, ref object Params, ref object OwnerData)
        {
            object objReturned;
            if (CommandText == null)
            {
                CommandText = "";
            }
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] arrParams;
            if ((Params is object[]) && !(Params is DBNull))
            {
                arrParams = (object[])Params;
            }
            else
            {
                arrParams = new object[1];
                arrParams[0] = Params;
            }
            try
            {
                objReturned = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // After a successful call, the caller's Params is set to an empty string, so
                // values the service wrote back into arrParams are not returned to COM.
                Params = "";
                return objReturned;
            }
            catch (FaultException exFx)
            {
                throw new COMException(exFx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                objReturned = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return objReturned;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                objReturned = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return objReturned;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data must be DBNull or an object array, and DBNull is sent as a one-element array
        /// holding an empty string. Unlike the two methods above, only a communication error is
        /// retried here; a timeout is reported with the inactivity message.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrData;
            if (!(Data is DBNull))
            {
                arrData = (object[])Data;
            }
            else
            {
                arrData = new object[1];
                arrData[0] = "";
            }
            try
            {
                return this.com.AS_DataRequest(ProviderName, arrData);
            }
            catch (FaultException exFx)
            {
                throw new COMException(exFx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_DataRequest(ProviderName, arrData);
            }
            catch (TimeoutException ex)
            {
                // A timeout is not retried. The caller gets the exception type name followed by
                // the inactivity text, which asks the user to sign in again.
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This method, AS_GetParams and AS_RowRequest share the error policy of AS_DataRequest:
        /// one reconnect and retry on a communication error, and the inactivity message on a
        /// timeout.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException exFx)
            {
                throw new COMException(exFx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException exFx)
            {
                throw new COMException(exFx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException exFx)
            {
                throw new COMException(exFx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Neither a communication error nor a timeout triggers a reconnect here. A communication
        /// error keeps its own message, while a timeout gets the inactivity text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException exFx)
            {
                throw new COMException(exFx.Message);
            }
            catch (CommunicationException ecEx)
            {
                throw new COMException(ecEx.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Text appended after an exception type name when a call fails on the channel and no
        /// reconnect is tried. It tells the user the inactivity time has run out and asks them to
        /// sign in again.
        /// </summary>
        private String InactivityMessage = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";


        /// <summary>
        /// g_data_in, g_host and g_port are kept so InicializaServer can rebuild the channel
        /// and log in again without the caller.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Output and error text of the latest reconnect login. g_Txterror becomes the COMException
        /// message when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        private string g_host;
        private string g_port;

        /// <summary>
        /// Leaves com null, so no call works until Set_Appserver has created a channel.
        /// </summary>
        public ComAppServer()
        {
        }

        /// <summary>
        /// Rebuilds the channel to the stored host and port, then repeats the login with the input
        /// kept by the last ProgramLogin. The contract requires a session, so the new channel
        /// starts without the earlier login, and the login must follow the rebuild.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_host, g_port);
            // Only a return of 1 counts as failure. A communication error or timeout inside
            // ProgramLogin comes back as 0 with the text in g_Txterror, so it does not throw here,
            // and the caller's retry then runs on the new channel.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Replaces the channel every time it is called. The endpoint values are stored first so
        /// later reconnects use the same ones. The old channel is aborted, not closed: on a
        /// reconnect its session is already lost, and Close would throw there.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // The wrapper builds the endpoint from host and port. Only its Channel is kept, and it
            // becomes the proxy that every call uses.
            com = new KactusDiscovery.ServiceWrapper<AppServerBridge.ServiceReference.IAppServerService>(host, port).Channel;
        }

        /// <summary>
        /// Close throws on a faulted channel, so a faulted one is aborted, while any other channel
        /// is closed so its session ends in order. Calling Dispose before Set_Appserver does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

        /// <summary>
        /// Logs in on the current channel and returns the service's code unchanged. A communication
        /// error or timeout is not thrown: the method returns 0, sets p_data_out to 0 and puts the
        /// exception text in p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the cast and the call, so a later reconnect reuses it
                // even when this login fails.
                g_data_in = p_data_in;
                object[] dato_in = (object[])p_data_in;
                object[] dato_out;
                int intRetorno;
                intRetorno = com.ProgramLogin(dato_in, out dato_out, out p_txtError);
                p_data_out = dato_out;
                return intRetorno;
            }
            catch (FaultException exFx)
            {

                throw new COMException(exFx.Message);
            }
            catch (CommunicationException ecEx)
            {
                p_data_out = 0;
                p_txtError = ecEx.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// Sends DBNull as {""} and casts any other value to an object array. No reconnect is
        /// tried: both a communication error and a timeout produce the exception type name plus the
        /// inactivity text.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dato_in;
            if (pDataIN is DBNull)
            {
                dato_in = new object[1];
                dato_in[0] = "";
            }
            else
            {
                dato_in = (object[])pDataIN;
            }

            try
            {
                object[] dato_out;
                int intRetorno;
                intRetorno = this.com.Generic(dato_in, out dato_out);
                pDataOUT = dato_out;
                return intRetorno;
            }
            catch (FaultException exFx)
            {
                throw new COMException(exFx.Message);
            }
            catch (CommunicationException cEx)
            {
                throw new COMException(cEx.GetType().FullName + InactivityMessage);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This method and the ones through AsignaEmpresa share one policy: no reconnect, and each
        /// message joins the exception type name and the text with two spaces. For example, a
        /// timeout gives the type name, two spaces, then the inactivity text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException exFx)
            {
                throw new COMException(exFx.Message);
            }
            catch (CommunicationException cEx)
            {
                throw new COMException(cEx.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException exFx)
            {
                throw new COMException(exFx.Message);
            }
            catch (CommunicationException cEx)
            {
                throw new COMException(cEx.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma must be an object array. The cast sits inside the try, so any other value
        /// comes back as a COMException carrying the InvalidCastException type name and message.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] arrPrograma = (object[])pArrPrograma;
                object[] arrDataOut;
                this.com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out arrDataOut);
                pDataOUT = arrDataOut;
            }
            catch (FaultException exFx)
            {
                throw new COMException(exFx.Message);
            }
            catch (CommunicationException cEx)
            {
                throw new COMException(cEx.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result directly, and the input must be an object array, as
        /// in BuscarPathProgramaArreglo.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] dato_in = (object[])pDataIN;
                return this.com.GenerarRMT(dato_in);
            }
            catch (FaultException exFx)
            {
                throw new COMException(exFx.Message);
            }
            catch (CommunicationException cEx)
            {
                throw new COMException(cEx.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] dato_in = (object[])pDataIN;
                this.com.AsignaEmpresa(dato_in);
            }
            catch (FaultException exFx)
            {
                throw new COMException(exFx.Message);
            }
            catch (CommunicationException cEx)
            {
                throw new COMException(cEx.GetType().FullName + "  " + InactivityMessage);
            }
            catch (TimeoutException tEx)
            {
                throw new COMException(tEx.GetType().FullName + "  " + InactivityMessage);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Follows the reconnect rule of AS_ApplyUpdates: a communication error or a timeout leads
        /// to InicializaServer and one repeated call. The retry branches cast pDataIN again because
        /// the variables declared in the try block are not in scope there.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] dato_in = (object[])pDataIN;
                object[] dato_out;
                int intRetorno;
                intRetorno = this.com.EjecutarSQL(dato_in, out dato_out, out pStError);
                pDataOUT = dato_out;
                return intRetorno;
            }
            catch (FaultException exFx)
            {
                throw new COMException(exFx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] dato_in = (object[])pDataIN;
                object[] dato_out;
                int intRetorno;
                intRetorno = this.com.EjecutarSQL(dato_in, out dato_out, out pStError);
                pDataOUT = dato_out;
                return intRetorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] dato_in = (object[])pDataIN;
                object[] dato_out;
                int intRetorno;
                intRetorno = this.com.EjecutarSQL(dato_in, out dato_out, out pStError);
                pDataOUT = dato_out;
                return intRetorno;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the request and returns the service's code. As in ProgramLogin, a communication
        /// error or timeout is neither retried nor thrown: the method returns 0, sets pDataOut to 0
        /// and passes the exception text back in pStError.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] dato_in = (object[])pDataIn;
                object[] dato_out;
                int intRetorno;
                intRetorno = this.com.Procesar(dato_in, out dato_out, out pStError);
                pDataOut = dato_out;
                return intRetorno;
            }
            catch (FaultException exFx)
            {
                throw new COMException(exFx.Message);
            }
            catch (CommunicationException ecEx)
            {
                pDataOut = 0;
                pStError = ecEx.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                pDataOut = 0;
                pStError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Uses the same reconnect-and-retry rule as EjecutarSQL, and the repeated call reuses the
        /// same input array.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] dato_in = (object[])pDataIn;
                object[] dato_out;
                int intRetorno;
                intRetorno = this.com.Progreso(dato_in, out dato_out, out pStError);
                pDataOut = dato_out;
                return intRetorno;
            }
            catch (FaultException exFx)
            {
                throw new COMException(exFx.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] dato_in = (object[])pDataIn;
                object[] dato_out;
                int intRetorno;
                intRetorno = this.com.Progreso(dato_in, out dato_out, out pStError);
                pDataOut = dato_out;
                return intRetorno;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object[] dato_in = (object[])pDataIn;
                object[] dato_out;
                int intRetorno;
                intRetorno = this.com.Progreso(dato_in, out dato_out, out pStError);
                pDataOut = dato_out;
                return intRetorno;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Proxy for the session channel. Set_Appserver replaces it, and it is cast to
        /// IClientChannel for Abort, Close and state checks. It stays null until Set_Appserver
        /// runs.
        /// </summary>
        private AppServerBridge.ServiceReference.IAppServerService com;
    }
}
