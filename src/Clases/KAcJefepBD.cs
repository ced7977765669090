/*
 * Exposes a COM class that forwards the IAppServer data calls and the business calls to a remote
 * service channel. It turns COM variants into object arrays and wraps service errors in
 * COMException. Set_Appserver must run first to build the channel and remember the server and
 * service. ProgramLogin then records the login input, and InicializaServer replays both to
 * reconnect. On a communication failure, AS_ApplyUpdates, AS_GetRecords, AS_DataRequest,
 * AS_GetProviderNames, AS_GetParams, AS_RowRequest and EjecutarSQL reconnect and retry once;
 * AS_ApplyUpdates, AS_GetRecords and EjecutarSQL also do so on a timeout.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;

namespace KAcJefepBD
{
    /// <summary>
    /// The fixed GUID and ProgId give the class a stable COM registration, and AutoDual publishes a
    /// dual class interface, so both late-bound and early-bound clients can call it.
    /// </summary>
    [Guid("684830F4-F749-4928-A38F-61B62027EAB9")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KAcJefepBD.KAcJefep")]
    [ComVisible(true)]
    public class KAcJefep : Midas.IAppServer, IKAcJefep, IDisposable
    {
        /// <summary>
        /// Service proxy taken from a ServiceWrapper. It stays null until Set_Appserver runs, so a
        /// call made before that fails inside its try block and reaches the caller as a
        /// COMException.
        /// </summary>
        private ServiceReference.IKAcJefepWCF com;

        /// <summary>
        /// Fixed inactivity text. Where a timeout or communication failure is reported without a
        /// retry, this text follows the exception type name, e.g. "System.TimeoutException"
        /// directly followed by it.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// g_data_in keeps the last input passed to ProgramLogin so that InicializaServer can log
        /// in again with it; g_data_out receives the output of that repeated login.
        /// </summary>
        private object g_data_in = null, g_data_out = null;

        /// <summary>
        /// Last server and service given to Set_Appserver, reused by InicializaServer to rebuild
        /// the channel.
        /// </summary>
        private string g_Servidor;
        private string g_Servicio;

        /// <summary>
        /// Error text from the repeated login, used as the COMException message when that login
        /// returns 1.
        /// </summary>
        private string g_Txterror;

                
        /// <summary>
        /// COM creation needs this public parameterless constructor; the object can only reach the
        /// service once Set_Appserver has been called.
        /// </summary>
        public KAcJefep()
        {
        }

        /// <summary>
        /// Rebuilds the channel and logs in again with the stored values. ProgramLogin turns
        /// communication and timeout failures into a return of 1, so a failed reconnect shows up
        /// here as a COMException carrying that error text. Any other return code is accepted.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(this.g_Servidor, this.g_Servicio);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string pStServidor, string pStServicio)
        {
            this.g_Servidor = pStServidor;
            this.g_Servicio = pStServicio;
            // Each call replaces com with a new channel built for the given server and service.
            this.com = new ServiceWrapper<ServiceReference.IKAcJefepWCF>(pStServidor, pStServicio).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region Sobrecarga de Metodos IAppServer

        /// <summary>
        /// Passes the update delta to the service and returns its result. After a communication
        /// failure or a timeout it reconnects and sends the same delta once more.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object vta = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so the COM caller receives a database-null
                // variant.
                if (vta == null) return DBNull.Value; else return vta;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException, so this earlier catch keeps
                // faults reported by the service from triggering a reconnect; only their message
                // is passed on.
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // If the retry fails as well, its exception leaves this catch block unwrapped,
                // because sibling catch clauses do not handle exceptions thrown inside a catch.
                InicializaServer();
                object vta = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (vta == null) return DBNull.Value; else return vta;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object vta = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (vta == null) return DBNull.Value; else return vta;
            }
            catch (Exception ex)
            {
                // The type name is joined to the message with no separator, e.g.
                // "System.NullReferenceException" followed by its text when com was never set.
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null command text is sent as an empty string.
            if (CommandText == null) CommandText = "";
            // A DBNull parameter becomes "", which the next step wraps as the single-element array
            // [""].
            if (Params is DBNull) Params = "";
            object[] g_ParamsIn;
            // An array is passed as it is; any other value is wrapped in a one-element array, e.g.
            // Params = 7 is sent as [7].
            if (Params is object[] && !(Params is DBNull))
                g_ParamsIn = (object[])Params;
            else
            {
                g_ParamsIn = new object[1];
                g_ParamsIn[0] = Params;
            }
            try
            {
                // The service may change the array through ref, but that array stays local. Params
                // is reset to "" after every successful call, so the caller never gets parameters
                // back.
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref g_ParamsIn, ref OwnerData);
                Params = "";
                return res;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Reconnect and a single retry with the same normalized parameters; a timeout
                // below is handled the same way.
                InicializaServer();
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref g_ParamsIn, ref OwnerData);
                Params = "";
                return res;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref g_ParamsIn, ref OwnerData);  
                Params = "";                 
                return res;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] g_ParamsIn;
            // A DBNull Data is sent as [""]. Any other value must already be an object[]; this
            // cast runs before the try, so a non-array Data reaches the caller as an
            // InvalidCastException rather than a COMException.
            if (!(Data is DBNull))
                g_ParamsIn = ((object[])Data);
            else
            {
                g_ParamsIn = new object[1];
                g_ParamsIn[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, g_ParamsIn);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Only a communication failure triggers the reconnect and retry; a timeout is
                // reported with the fixed inactivity text.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, g_ParamsIn);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                // Same pattern as AS_DataRequest: a direct pass-through, one reconnect and retry
                // on a communication failure, and the fixed text on a timeout.
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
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
                // OwnerData travels by ref to the service and back, so changes made by the service
                // reach the COM caller.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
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
                // Row and RequestType are forwarded unchanged; OwnerData round-trips by ref.
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // Params and OwnerData are passed by ref, so values changed by the service flow
                // back to the caller.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Unlike the other IAppServer calls, a communication failure here is not retried;
                // only its message is passed on.
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region Sobrecarga de Metodos del Server de Negocios

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the cast and the call, so a later reconnect reuses it
                // even if this login fails.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException inside the try and is rethrown as
                // a COMException carrying only its message.
                object[] p_ParamsIN = (object[])p_data_in;
                object[] p_ParamsOUT;
                int r = com.ProgramLogin(p_ParamsIN, out p_ParamsOUT, out p_txtError);
                p_data_out = p_ParamsOUT;
                return r;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Communication and timeout failures are returned as code 1 with the exception
                // message, and p_data_out becomes the boxed integer 0 instead of an array.
                // InicializaServer treats 1 as a failed login.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)        
                   
        {
            object[] g_ParamsIN;
            // A DBNull input becomes [""]; any other value is cast outside the try, so a non-array
            // input fails as an InvalidCastException.
            if (pDataIN is DBNull)
            {
                g_ParamsIN = new object[1];
                g_ParamsIN[0] = "";
            }
            else
                g_ParamsIN = (object[])pDataIN;

            try
            {
                object[] g_ParamsOUT;
                int r = com.Generic(g_ParamsIN, out g_ParamsOUT);
                pDataOUT = g_ParamsOUT;
                return r;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // No retry: communication failures and timeouts both produce the type name
                // followed by the fixed inactivity text.
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // The business methods from here on have no retry, and they separate the type name
                // from the message with two spaces, e.g. "System.TimeoutException  " followed by
                // the fixed text.
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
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
                // The program code is forwarded unchanged, and the call returns nothing.
                com.ActualizarSalidas(pStCodProg);   
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, string pStTipUsua, String pStCodUsua, out object pDataOUT)
        {          
            try
            {
                // This cast sits inside the try, so an input of the wrong type becomes a
                // COMException naming InvalidCastException.
                object[] arrPrograma = (object[])pArrPrograma; 
                object[] g_ParamsOUT;
                com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out g_ParamsOUT);
                pDataOUT = g_ParamsOUT;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT (object pDataIN)
        {
            try
            {
                object[] g_ParamsIN = (object[])pDataIN;
                // The service's integer result is returned unchanged to the COM caller.
                return com.GenerarRMT(g_ParamsIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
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
                object[] g_ParamsIN = (object[])pDataIN;
                // Any value other than an object[] fails in the cast above and is reported as a
                // COMException.
                com.AsignaEmpresa(g_ParamsIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }            
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)     
        {
            try
            {
                object[] g_ParamsIN = (object[])pDataIN;
                object[] g_ParamsOUT;
                // The status code and the error text come straight from the service.
                int r = com.EjecutarSQL(g_ParamsIN, out g_ParamsOUT, out pStError);
                pDataOUT = g_ParamsOUT;
                return r;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // After a communication failure or a timeout, the client logs in again and runs
                // the same SQL input once more. The input is cast again because the try block's
                // locals are out of scope here.
                InicializaServer();
                object[] g_ParamsIN = (object[])pDataIN;
                object[] g_ParamsOUT;
                int r = com.EjecutarSQL(g_ParamsIN, out g_ParamsOUT, out pStError);
                pDataOUT = g_ParamsOUT;
                return r;
            }
            catch (TimeoutException ex)
            {
                InicializaServer();
                object[] g_ParamsIN = (object[])pDataIN;
                object[] g_ParamsOUT;
                int r = com.EjecutarSQL(g_ParamsIN, out g_ParamsOUT, out pStError);
                pDataOUT = g_ParamsOUT;
                return r;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
            
        }        
        #endregion

        #region
        public void Dispose()
        {
            // Only the current channel is released. A faulted WCF channel is aborted because Close
            // on a faulted channel throws; otherwise it is closed gracefully.
            if (com != null)
            {
                System.ServiceModel.IClientChannel channel = (System.ServiceModel.IClientChannel)com;
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }
        #endregion
    }
}
