using System;
using System.ServiceModel;

namespace KGnRlogaBD
{
    /// <summary>
    ///Clase que contiene todos los metodos para el acceso a la capa de aplicacion
    ///</summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("KGnRlogaBD.KGnRloga")]
    [System.Runtime.InteropServices.Guid("411CC25D-B4AB-42BF-90D3-AED7EC3C80D7")]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]

    public class KGnRloga : IDataGateway, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Text appended to the exception type name when a call fails on timeout or communication
        /// loss, so the desktop user is told to log in again instead of seeing a raw channel error.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Session-bound WCF channel; it stays null until Set_Appserver runs, so every call made
        /// before that fails and ends up as a COMException from the generic catch.
        /// </summary>
        private ServiceReference.IKGnRlogaWCF com;
        /// <summary>
        /// Login input kept from the last ProgramLogin call, so InicializaServer can replay it on a
        /// new channel without asking the caller again.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// valueA and valueB are kept so InicializaServer can rebuild the channel with the same
        /// endpoint arguments.
        /// </summary>
        private string g_valueA;
        private string g_valueB;

        /// <summary>
        /// Constructor
        /// </summary>
        public KGnRloga() : base()
        {

        }
        /// <summary>
        /// Metodo para inicializar el server si ha caducado la session
        /// </summary>
        private void InicializaServer()
        {
            // The contract requires a session, so a faulted or lapsed channel cannot be reused; a
            // new channel is built first, and the stored login is then sent again on it.
            Set_Appserver(g_valueA, g_valueB);
            // Only a result of 1 is treated as a failed relogin; CommunicationException and
            // TimeoutException inside ProgramLogin return 0, so a relogin that fails on transport
            // does not throw here and the retried call runs on the new channel.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1) throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }
        /// <summary>
        /// Metodo para inicializar los argumentos del server
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            // This functions uses KactusDiscovery area for discovering endpoint and choosing binding
            // ServerLookup Facade
            g_valueA = valueA;
            g_valueB = valueB;
            // The previous channel is aborted so its connection is released; unlike Close, Abort
            // does not throw on a channel whose server is gone.
            if (com != null) ((IClientChannel)com).Abort();
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKGnRlogaWCF>(valueA, valueB).Channel;
        }
        void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Metodo que Aplica en el servidor los cambios realizados por el cliente en un dataset.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {            
            // A service fault is passed through as a COMException. Transport loss or a timeout
            // causes one relogin, but the update is not sent again: the first send may already
            // have been applied on the server, so the caller gets a COMException.
            try
            {
                object vOL;
                vOL = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull so the COM caller receives an empty Variant
                // rather than a null reference.
                if (vOL == null) { return DBNull.Value; } else { return vOL; }
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText and a DBNull Params are normalized before the call, because the
            // service expects a string and an array.
            if (CommandText == null) { CommandText = ""; }
            if (Params is DBNull) { Params = ""; }
            object[] Pars;
            // The array is sent as is; any scalar, including the "" set just above for DBNull, is
            // wrapped in a one-element array. For example, 5 becomes { 5 }.
            if (Params is object[])
            {
                Pars = (object[])Params;
            }
            else
            {
                Pars = new object[1];
                Pars[0] = Params;
            }
            try
            {
                object vOL;
                vOL = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Pars, ref OwnerData);
                // Params is cleared to "" on success, so the caller never gets back the Pars array
                // that the service may have modified.
                Params = "";
                return vOL;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                object vOL;
                vOL = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Pars, ref OwnerData);
                Params = "";
                return vOL;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object vOL;
                vOL = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Pars, ref OwnerData);
                Params = "";
                return vOL;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] DataList;
            // Anything other than DBNull must already be an object[]; any other type throws
            // InvalidCastException here, outside the try, so it reaches COM without being wrapped.
            if (!(Data is DBNull))
                DataList = (object[])Data;
            else
            {
                DataList = new object[1];
                DataList[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, DataList);                
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, DataList);
            }
            catch (TimeoutException ex)
            {
                // Unlike AS_GetRecords, a timeout here is not retried; the caller is asked to log
                // in again.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Este metodo actualiza los parámetros de una consulta.
        /// </summary>
        /// <param name="ProviderName">Nombre del proveedor</param>
        /// <param name="OwnerData">Datos del Dueño</param>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Metodo utilizado para las consultas y el proceso de filtros en el cliente.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Metodo utilizado para ejecutar sentencias en la base de datos.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            // Statements are never repeated after a transport failure, since running them twice
            // could change data twice.
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }
        /// <summary>
        /// Metodo para realizar la autenticación del programa contra el servidor.
        /// </summary>
        /// <param name="p_data_in">Array </param>
        /// <param name="p_data_out">Array con los datos cifrados de respuesta</param>
        /// <param name="p_txtError">Descripción de un error</param>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the cast and before the call, so even a failed login
                // becomes the data InicializaServer replays later.
                g_data_in = p_data_in;
                object[] tmpOUT;
                int result = com.ProgramLogin((object[])p_data_in, out tmpOUT, out p_txtError);
                p_data_out = tmpOUT;
                return result;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Transport errors are reported as the result 0 with the message in p_txtError,
                // not thrown, and p_data_out is set to the integer 0 rather than an array.
                p_data_out = 0;
                p_txtError = ex.Message;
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
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }
        /// <summary>
        /// Método genérico de ejecución de un procedimiento de SQL Server.
        /// </summary>
        /// <param name="pDataIN">Datos de entrada del procedimiento en forma de array [nombre procedimiento, params, parametros].</param>
        /// <param name="pDataOUT">Datos de salida del procedimiento en forma de array [true/false, atributos o campos].</param>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] tmpIn;
            // DBNull becomes { "" }; any non-array value throws when cast, outside the try.
            if (pDataIN is DBNull)
            {
                tmpIn = new object[1];
                tmpIn[0] = "";
            }
            else
                tmpIn = (object[])pDataIN;
            try
            {
                object[] vTempOUT;
                int result = com.Generic(tmpIn, out vTempOUT);
                pDataOUT = vTempOUT;
                return result;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Generic and the methods after it, except EjecutarSQL, do not log in again on any
                // failure; the caller only gets the message asking for a new login.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Metodo que devuelve la fecha del servidor.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Metodo para Actualización de salidas de reportes y programas ugenprog.
        /// </summary>
        /// <param name="pStCodProg">Codigo del reporte en la ugenprog.</param>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }
        /// <summary>
        /// Método que cifra y envia el codigo y path de los reportes/formularios solicitados para ser impresos..
        /// </summary>
        /// <param name="pArrPrograma"> Array de datos de los reportes / formularios a cifrar y enviar.</param>
        /// <param name="pStParams"> Parametros Prioritarios del programa. ejems {EMPR=1,EMPRCLNT=1}.</param>
        /// <param name="pStTipUsua"> tipo de usuario kactus.</param>
        /// <param name="pStCodUsua"> Codigo de usuario Kactus.</param>
        /// <param name="pDataOUT"> Array de datos codificado con los [Codigo de programa, ruta de impresión, codigo de RMT].</param>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] tmpOUT;
                // A null or non-array pArrPrograma makes the cast below throw inside the try, so
                // it reaches COM as a COMException from the generic catch.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out tmpOUT);
                pDataOUT = tmpOUT;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Metodo para generar Reportes Multi-Threads
        /// </summary>
        /// <param name="pDataIN"> parametros que conforman el arreglo del titulo del reporte,nombre del reporte,fecha desde,fecha hasta,tipo de reporte y key auxiliar.</param>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Este método actualiza la variable de sesión de la Empresa.
        /// </summary>
        /// <param name="pDataIN">Datos de entrada del procedimiento en forma de array</param>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Metodo que realiza la ejecución de Sql
        /// </summary>
        /// <param name="pDataIN">Datos de entrada del procedimiento en forma de array [Consulta Sql.]</param>
        /// <param name="pDataOUT">Datos de salida del procedimiento en forma de array [true/false, atributos o campos]</param>
        /// <param name="pStError">Devuelve el Mensaje de error</param>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {            
            try
            {
                object[] datosOUT;
                int dataResult = com.EjecutarSQL((object[])pDataIN, out datosOUT, out pStError);
                pDataOUT = datosOUT;
                return dataResult;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // The statement is not run again after relogin, since the first run may already
                // have changed data on the server.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #region IDisposable Members
        /// <summary>
        /// Cierra el canal de comunicación con el servicio.
        /// </summary>
        public void Dispose()
        {
            // Dispose is safe to call before Set_Appserver. A faulted channel must be aborted,
            // because Close on a faulted channel throws.
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }
        #endregion
    }
}
