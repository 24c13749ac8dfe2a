/*
 * Exposes a remote menu service to COM clients. Each member forwards its call to the WCF channel
 * held in com and turns failures into COMException, so a COM caller gets an error result instead
 * of a .NET exception. Set_Appserver must run before anything else, because it builds the channel
 * and stores its two arguments; ProgramLogin stores its input as well. With both stored,
 * InicializaServer can build a new channel and log in again after a lost connection, which the
 * data-access calls (except AS_Execute) and EjecutarSQL do once before repeating the request.
 * Variant arguments arrive as object and are cast or wrapped into the object arrays the service
 * contract expects.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using EvdeVel.ServiceReference;
using System.ServiceModel;


namespace EvdeVel
{
    [ProgId("EvdeVel.ValtaVanWMenu"), ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("C16C18D5-2CB0-4C54-9240-E6666D386059")]
    public class MenuAppServer:IMenuAppServer, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Appended after the exception's type name for timeouts and, in the later members, for
        /// lost connections; it tells the user the idle time was exceeded and they must log in
        /// again.
        /// </summary>
        private readonly string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Holds null until Set_Appserver runs, so a forwarding call made earlier fails with a
        /// NullReferenceException inside its try, and the final catch turns that into a
        /// COMException.
        /// </summary>
        private IKGnWMenuWCF com;

        /// <summary>
        /// Last login input, which InicializaServer replays. ProgramLogin sets it before calling
        /// the service, so it keeps the input even when that login failed.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// g_data_out and g_Txterror only receive the outputs of the replayed login; g_Txterror
        /// becomes the COMException text when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Connection arguments stored by Set_Appserver so that a channel can be rebuilt with the
        /// same values.
        /// </summary>
        private string g_valueA;
        private string g_valueB;

        #region Midas.IAppServer
        /// <summary>
        /// Retries once after a lost connection, with a fresh channel and a new login; a second
        /// failure in the retry is not caught here. A timeout is not retried, because the server may
        /// already have applied the updates.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            // FaultException derives from CommunicationException, so its catch has to come first;
            // a fault reported by the service is passed on and never triggers a reconnect.
            try
            {
                object resp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop passes as a null variant
                // rather than an empty one.
                if (resp == null) { return DBNull.Value; }
                else { return resp; }
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // The contract requires sessions, so a new channel means a new session, and the
                // login is replayed before the same request is sent again. If that login returns
                // 1, a COMException carrying its error text ends the call instead.
                InicializaServer();
                object resp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (resp == null) { return DBNull.Value; }
                else { return resp; }
            }
            catch (TimeoutException e)
            {
                // The type name and Message are joined with no separator: the text follows
                // "System.TimeoutException" directly.
                throw new COMException(e.GetType().FullName + Message);
            }

            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Normalizes the COM arguments before forwarding: a null CommandText becomes an empty
        /// string, and Params becomes the object array the contract needs. This is the only member
        /// that also retries after a timeout, with a new channel and login. Each retried call sits
        /// outside the try, so its failures reach the caller unconverted.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) { CommandText = ""; }
            // DBNull, the COM null, is replaced by an empty string, so the service receives the
            // one-element array {""}.
            if (Params is DBNull) { Params = ""; }
            object[] prmIn;
            // An array is passed through as it is, and any single value is wrapped: Params = 5
            // gives prmIn = {5}.
            if (Params is object[]) { prmIn = (object[])Params; }
            else { prmIn = new object[1] { Params }; }

            try
            {
                object resp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref prmIn, ref OwnerData);
                // After the call, the caller's Params is set to an empty string; whatever the
                // service writes back into prmIn is not handed out.
                Params = "";
                return resp;
            }

            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object resp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref prmIn, ref OwnerData);
                Params = "";
                return resp;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                object resp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref prmIn, ref OwnerData);
                Params = "";
                return resp;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] prmIn;
            // Data must be DBNull or an object array. This cast runs before the try, so any other
            // value throws an InvalidCastException straight to the caller. DBNull becomes {""}.
            if (!(Data is DBNull)) { prmIn = (object[])Data; }
            else { prmIn = new object[1] { "" }; }
            try
            {
                return com.AS_DataRequest(ProviderName, prmIn);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and repeats the request once; as in the other retries, a failure of
                // the repeated call escapes without being converted to a COMException.
                InicializaServer();
                return com.AS_DataRequest(ProviderName, prmIn);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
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
                return com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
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
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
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
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // A lost connection is not retried here, unlike the other data-access calls, and
                // only the exception message is passed on, without the type name.
                throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion

        /// <summary>
        /// Stores both values so InicializaServer can rebuild the channel; each call aborts the old
        /// channel and makes a new one.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB) 
        {
            // Abort is used rather than Close because the old channel may be faulted, and Close on
            // a faulted channel throws.
            if (com != null) { ((IClientChannel)com).Abort(); }
            g_valueA = valueA;
            g_valueB = valueB;
            // InicializaServer always follows this with ProgramLogin, so a channel rebuilt there
            // is always paired with a new login.
            com = new ServiceWrapper<IKGnWMenuWCF>(valueA, valueB).Channel;
        }

        /// <summary>
        /// Reconnect step for the retrying members: it rebuilds the channel from the stored
        /// connection values and replays the last login input. Only a result of 1 counts as a
        /// failed login. A lost connection or timeout during the login makes ProgramLogin return 0,
        /// which is not raised here, so the repeated request then runs on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Forwards the login and records its input for later replay. A lost connection or timeout
        /// is not thrown: the result is 0, p_txtError carries the exception message, and p_data_out
        /// is the boxed integer 0 rather than an array.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                object[] data_out;
                // p_data_in must be an object array or null; any other type fails this cast, and
                // the final catch turns that into a COMException.
                int resp = com.ProgramLogin((object[])p_data_in, out data_out, out p_txtError);
                p_data_out = data_out;
                return resp;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }


        /// <summary>
        /// Not retried: a lost connection is reported with Message, just like a timeout, and the
        /// caller has to reconnect itself.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] ArrpDataIN;
            // DBNull becomes {""}. Any other value must be an object array, because this cast runs
            // before the try and its failure is not converted.
            if (pDataIN is DBNull) { ArrpDataIN = new object[1] { "" }; }
            else { ArrpDataIN = (object[])pDataIN; }
            try
            {
                object[] data_out;
                int resp = com.Generic(ArrpDataIN, out data_out);
                pDataOUT = data_out;
                return resp;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }


        public DateTime BuscarFechaServidor()
        {
            try
            {
                // A lost connection is reported, not retried.
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // From here on, the type name and Message are separated by two spaces in every
                // member.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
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
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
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
                object[] ArrpDataOUT;
                // The service fills ArrpDataOUT, which is handed back as an object so that a COM
                // caller receives it as a variant array.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out ArrpDataOUT);
                pDataOUT = ArrpDataOUT;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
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
                // The cast sits inside the try, so a non-array pDataIN ends as a COMException
                // naming InvalidCastException; AsignaEmpresa and EjecutarSQL behave the same way.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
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
                // There is no result value; success shows only as the absence of a COMException.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        /// <summary>
        /// Retried once after a lost connection, like AS_ApplyUpdates; a timeout is not retried,
        /// because the server may already have run the SQL.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] ArrpDataOUT;
                int resp = com.EjecutarSQL((object[])pDataIN, out ArrpDataOUT, out pStError);
                pDataOUT = ArrpDataOUT;
                return resp;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // After reconnecting, the input is cast again for the repeated call, and pDataOUT
                // and pStError come only from that second call.
                InicializaServer();
                object[] ArrpDataOUT;
                int resp = com.EjecutarSQL((object[])pDataIN, out ArrpDataOUT, out pStError);
                pDataOUT = ArrpDataOUT;
                return resp;
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        #region Disposable

        public void Dispose()
        {
            if (com != null)
            {
                // Close would throw on a faulted channel, so a faulted channel is aborted instead;
                // in any other state, Close lets the session end normally.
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
