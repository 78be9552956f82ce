/*
 * Declares the COM-visible interface for endpoint setup, login and the named service calls. Array
 * arguments are typed as object so COM variants can pass through, and the implementing class
 * converts them to object arrays before forwarding.
 */
using System;
using System.Runtime.InteropServices;

namespace AppServerBridge
{
    [Guid("19B4CACE-8DDE-4AF3-84DC-714C05AE0627")]
    [ComVisible(true)]
    public interface IComAppServer
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua,
                                       string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);

    }
}
