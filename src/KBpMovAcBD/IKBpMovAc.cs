/*
 * Declares the COM-visible contract, under a fixed interface GUID, that KBpMovAc implements
 * alongside Midas.IAppServer. COM clients pass loosely typed object arguments through it, and the
 * implementation casts them to object arrays before it forwards them to the WCF service.
 */
using System;
using System.Runtime.InteropServices;
namespace KBpMovAcBD
{
    [ComVisible(true), Guid("345455EC-343C-44F5-82C8-C8316A034D83")]
    public interface IKBpMovAc
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out string pStError);
        int Progreso(object pDataIn, out object pDataOut, out string pStError);
    }
}
