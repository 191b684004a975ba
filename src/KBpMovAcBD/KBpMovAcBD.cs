/*
 * Wraps a session-based WCF service behind a COM-registered class, so COM clients reach its
 * data-provider operations (the AS_ members of Midas.IAppServer) and its business operations
 * through one object. Set_Appserver must run first: it stores the host and port and builds the
 * channel held in com, and calls made before it hit a null channel. ProgramLogin remembers its
 * input so InicializaServer can rebuild the channel and replay the login after a connection drops.
 * Each method maps WCF errors to COM in its own way: some reconnect and retry once, some return 0
 * with an error text, and the rest throw a COMException.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;
using KBpMovAcBD.ServiceReference;



namespace KBpMovAcBD
{
    [ComVisible(true)]
    [Guid("C9583205-7E69-4CA3-977C-D908004D52FB"), ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KBpMovAcBD.KBpMovAc")]
    public class KBpMovAc : IKBpMovAc, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy for the remote service. It is null until Set_Appserver runs and is
        /// replaced on every later call to it, including the reconnects done by InicializaServer.
        /// </summary>
        private IKBpMovAcWCF com;
        /// <summary>
        /// Input of the most recent ProgramLogin call, kept so InicializaServer can replay the same
        /// login on a fresh channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of the login that InicializaServer replays; nothing else in this
        /// class reads it.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text from the replayed login, which becomes the COMException message when that
        /// login returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Host and port are kept so InicializaServer can recreate the channel without the caller
        /// supplying them again.
        /// </summary>
        private string g_host;
        private string g_port;
        

        /// <summary>
        /// Forwards the update to the service and returns its result, with null mapped to
        /// DBNull.Value for COM callers. After a CommunicationException or TimeoutException it
        /// reconnects and retries once. An exception thrown by that retry is not handled by the
        /// sibling catch blocks, so it leaves this method unwrapped.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;
            try
            {
                result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result != null)
                {
                    return result;
                }
                else {
                    return DBNull.Value;
                }
            }
            catch (FaultException fe)
            {
                // A FaultException carries an error raised by the service, so only its message is
                // passed on.
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result != null)
                {
                    return result;
                }
                else
                {
                    return DBNull.Value;
                }
            }
            catch (TimeoutException)
            {
                InicializaServer();
                result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result != null)
                {
                    return result;
                }
                else
                {
                    return DBNull.Value;
                }
            }
            catch (Exception e)
            {
                // The type name is joined to the message with no separator, so the COM client
                // sees, for example, "System.InvalidCastException" followed directly by the
                // message text.
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Fixed text that replaces the exception's own message on timeouts. Generic and the later
        /// business methods also use it for communication errors.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Normalizes the COM arguments into the form the contract needs, which is a non-null
        /// command text and an object array, then fetches the records. It retries once after
        /// reconnecting when a communication error or timeout occurs.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            // DBNull from COM becomes an empty string, which the next step wraps. The result is
            // that a DBNull Params is sent as a one-element array holding "".
            if (Params is DBNull) Params = "";

            object[] vParam;

            if (Params is object[])
            {
                vParam = (object[])Params;
            }
            else
            {
                // A scalar parameter is wrapped so the contract's object[] shape is met. For
                // example, Params = 5 is sent as { 5 }.
                vParam = new object[1];
                vParam[0] = Params;
            }

            object result;
            try
            {
                result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParam, ref OwnerData);
                // The caller's Params is reset to "" after the call. Whatever the service wrote
                // back into vParam is not copied back to the caller.
                Params = "";
                return result;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParam, ref OwnerData);
                Params = "";
                return result;
            } 
            catch (TimeoutException)
            {
                InicializaServer();
                result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref vParam, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
            
        }

        /// <summary>
        /// A DBNull Data is sent as a one-element array holding "", and any other value is cast to
        /// object[]. A communication error triggers one reconnect and retry, but a timeout is
        /// reported without a retry.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] vData1;

            if (!(Data is DBNull))
            {
                vData1 = (object[])Data;
            }
            else
            {
                vData1 = new object[1];
                vData1[0] = "";
            }
           
            try
            {
                // The same pattern of one retry on CommunicationException, and a fixed Message on
                // timeout, appears in AS_GetProviderNames, AS_GetParams and AS_RowRequest below.
                return this.com.AS_DataRequest(ProviderName, vData1);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_DataRequest(ProviderName, vData1);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Unlike the other AS_ members, this method never retries. A communication error is
        /// reported with its own message, not with the fixed Message text.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + this.Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        
        /// <summary>
        /// Logs in on the current channel and returns the service's result code. A communication
        /// error or timeout does not throw here: the method returns 0, with p_data_out set to 0 and
        /// the error text in p_txtError. InicializaServer throws only on a result of 1, so that 0
        /// lets a reconnecting caller go on to its retry.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the call, so it is kept even when this login fails
                // and a later reconnect replays it.
                g_data_in = p_data_in;
                object[] vData = (object[])p_data_in;
                object[] arrData2 = null;
                int result = this.com.ProgramLogin(vData, out arrData2, out p_txtError);
                p_data_out = arrData2;

                return result;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                p_data_out = 0;
                p_txtError = ce.Message;
                return 0;
            }
            catch (TimeoutException te)
            {
                p_data_out = 0;
                p_txtError = te.Message;
                return 0;
            }
            catch (Exception e)
            {
                // Unlike most methods, this message leaves out the exception type name. A
                // non-array p_data_in therefore shows only the cast error's message.
                throw new COMException(e.Message);
            }
        }

        /// <summary>
        /// A DBNull input is sent as a one-element array holding "". This method never retries: a
        /// communication error or timeout is reported as its type name followed directly by the
        /// fixed Message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {

            object[] vData1;
            if (pDataIN is DBNull)
            {
                vData1 = new object[1];
                vData1[0] = "";
            }
            else
            {
                vData1 = (object[])pDataIN;
            }
            try
            {
                object[] arrData2 = null;
                int result = this.com.Generic(vData1, out arrData2);
                pDataOUT = arrData2;
                return result;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// This method and the ones through AsignaEmpresa never retry. Their messages join the type
        /// name and the text with two spaces, and communication errors and timeouts use the fixed
        /// Message.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument reaches the COM client as a
                // COMException and not as a raw cast error.
                object[] vPrograma = (object[])pArrPrograma;
                object[] arrData2 = null;
                this.com.BuscarPathProgramaArreglo(vPrograma, pStParams, pStTipUsua, pStCodUsua, out arrData2);
                pDataOUT = arrData2;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] vData1 = (object[])pDataIN;
                return this.com.GenerarRMT(vData1);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] vData1 = (object[])pDataIN;
                this.com.AsignaEmpresa(vData1);
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Runs the request and returns the service's code, output array and error text. After a
        /// communication error or timeout it reconnects through InicializaServer and repeats the
        /// call once.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] vData1,arrData2;
            int result;

            try
            {
                vData1 = (object[])pDataIN;
                result = this.com.EjecutarSQL(vData1, out arrData2, out pStError);
                pDataOUT = arrData2;
                return result;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The cast is repeated because the compiler treats vData1 as possibly unassigned
                // inside a catch block. The assignment made in the try cannot be relied on there.
                vData1 = (object[])pDataIN;
                result = this.com.EjecutarSQL(vData1, out arrData2, out pStError);
                pDataOUT = arrData2;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                vData1 = (object[])pDataIN;
                result = this.com.EjecutarSQL(vData1, out arrData2, out pStError);
                pDataOUT = arrData2;
                return result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
           
        }

        /// <summary>
        /// Behaves like ProgramLogin on connection problems: it returns 0, sets pDataOut to the
        /// number 0 instead of an array, and puts the exception text in pStError without
        /// reconnecting.
        /// </summary>
        public int Procesar(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] vData1 = (object[])pDataIn;
                object[] arrData2 = null;
                int result = this.com.Procesar(vData1, out arrData2, out pStError);
                pDataOut = arrData2;
                return result;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                pDataOut = 0;
                pStError = ce.Message;
                return 0;
            }
            catch (TimeoutException te)
            {
                pDataOut = 0;
                pStError = te.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Follows the same reconnect-and-retry-once pattern as EjecutarSQL, and recasts the input
        /// in each catch block for the same definite-assignment reason.
        /// </summary>
        public int Progreso(object pDataIn, out object pDataOut, out string pStError)
        {

            object[] vData1, arrData2;
            int result;

            try
            {
                vData1 = (object[])pDataIn;
               
                result = this.com.Progreso(vData1, out arrData2, out pStError);
                pDataOut = arrData2;
                return result;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                vData1 = (object[])pDataIn;
                result = this.com.Progreso(vData1, out arrData2, out pStError);
                pDataOut = arrData2;
                return result;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                vData1 = (object[])pDataIn;
                result = this.com.Progreso(vData1, out arrData2, out pStError);
                pDataOut = arrData2;
                return result;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #region Wcf
        //************* WCF ***************
        public KBpMovAc()
        {
        }

        /// <summary>
        /// Rebuilds the channel from the stored host and port, then replays the stored login on it.
        /// Every retrying method calls this before repeating its request, so the new session is
        /// logged in first. A login result of 1 is raised as a COMException carrying the service's
        /// error text.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(this.g_host, this.g_port);
            
            if (this.ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror) == 1)
            {
                throw new COMException(this.g_Txterror);
            }
        }
        /// <summary>
        /// Stores the endpoint for later reconnects and replaces com with the Channel of a new
        /// ServiceWrapper built from the host and port.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            this.g_host = host;
            this.g_port = port;
            this.com = new ServiceWrapper<IKBpMovAcWCF>(host, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// A WCF channel in the Faulted state cannot be closed gracefully, because Close throws on
        /// it, so a faulted channel is aborted and any other channel is closed. Nothing is done
        /// when Set_Appserver never ran.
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
        #endregion
    }
}
