/*
 * Declares the COM-visible methods that KNmGnomi implements by forwarding each call to a WCF
 * channel. The fixed Guid gives COM clients a stable interface identity, and object parameters let
 * arrays cross COM as variants.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmGnomiBD
{

    [Guid("293104F2-B304-4E14-928E-3224F0FD10B1")]
    [ComVisible(true)]
    public interface IKNmGnomi
    {
        void Set_Appserver(string servidor, string puerto);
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
