/*
 * Declares the COM-visible interface, under a fixed GUID, through which COM clients set the server
 * address, log in and run the non-AS_ calls. KGnUproc implements it by converting each variant
 * argument and forwarding the call to the WCF service.
 */
using System;
using System.Runtime.InteropServices;

namespace KGnUprocBD
{
    [ComVisible(true), GuidAttribute("23F624CC-41C7-4E56-AA34-9992476E9CF6")]
    public interface IKGnUproc
    {
        void Set_Appserver(String pStDireccion, String pStRuta);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);        
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }
}
