/*
 * Declares the COM-visible contract, under a fixed GUID, that MenuAppServer implements: connection
 * setup, login, a generic call, server date, program path lookup and SQL execution. Arrays are
 * typed as object so that COM callers can pass variants.
 */
using System;
using System.Runtime.InteropServices;
using Midas;

namespace EvdeVel
{
    [Guid("C506FA7E-3080-4B4C-9CA2-DE60637DA7CE"), ComVisible(true)]
    public interface IMenuAppServer
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
