using System;
using System.Runtime.InteropServices;

namespace KGnRlogaBD
{
    /// <summary>
    /// COM-visible contract for the gateway calls; the Guid fixes the interface identity that
    /// registered COM clients depend on, so it must not change while those clients exist.
    /// </summary>
    [ComVisible(true)]
    [Guid("BAF8E62B-A70F-475B-94DA-B0A0AB27D6A7")]
    public interface IDataGateway
    {
        /// <summary>
        /// Must be called before any other member, because it creates the channel that all of them
        /// use.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// Call after Set_Appserver; the input given here is kept for automatic relogin.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        // Este método asigna la Empresa despues de haber hecho la autenticación permitiendo devolver los datos de EMPRINV y EMPRCLNT
        void AsignaEmpresa(object pDataIN);
        // Este método permite ejecutar sentencias de Oracle.
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
