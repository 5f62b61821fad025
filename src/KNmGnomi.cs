/*
 * Exposes a COM object that forwards each IAppServer and IKNmGnomi call to a WCF channel held in
 * com, and reports most failures to the COM caller as COMException. Set_Appserver must run first
 * to build the channel. ProgramLogin records its input so InicializaServer can rebuild the channel
 * and replay that login after a connection failure. Most AS_ methods and EjecutarSQL then resend
 * the call once, while AS_Execute and the other IKNmGnomi methods only report the loss. Dispose
 * closes the channel, or aborts it when it has faulted.
 */
using System;

using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KNmGnomiBD
{
    /// <summary>
    /// AutoDual puts the public members into a dual class interface, so COM clients can bind early
    /// or late. The ProgId lets late-bound clients create the object by name.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ProgId("KNmGnomiBD.KNmGnomi")]
    [Guid("1E816A8D-7226-48D6-B116-CA477BB2DD2C")]
    [ComVisible(true)]
    public class KNmGnomi : IKNmGnomi, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel built by Set_Appserver and replaced on each reconnect. It is null until then, so
        /// a call made earlier throws NullReferenceException, which the catch-all blocks wrap in a
        /// COMException.
        /// </summary>
        private KNmGnomiBD.ServiceReference.IKNmGnomiWCF com;
        /// <summary>
        /// Text appended after the exception type name when a lost connection or timeout is
        /// reported. In the AS_ methods it follows the name directly, as in
        /// "System.TimeoutExceptionEl tiempo...". The IKNmGnomi methods insert two spaces between
        /// them.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        #region Constructores
        /// <summary>
        /// COM activation needs a public parameterless constructor. It leaves com null, so
        /// Set_Appserver has to be called before any service method.
        /// </summary>
        public KNmGnomi()
        {
        }
        #endregion

        /// <summary>
        /// Rebuilds the channel from the last Set_Appserver values and replays the last
        /// ProgramLogin input. A login result of 1 is a failure and ends the retry with the
        /// login's error text. If ProgramLogin was never called, g_data_in is null and the
        /// replayed login has no connection data.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_servidor, g_puerto);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                // ProgramLogin catches connection errors itself, so a server that is still
                // unreachable here shows up as result 1. It therefore reaches the caller as this
                // COMException rather than as a CommunicationException.
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Last input given to ProgramLogin, kept even when that login failed, because
        /// InicializaServer replays it. g_data_out and g_Txterror take the replayed login's
        /// outputs, and only InicializaServer uses them.
        /// </summary>
        private object g_data_in;
        private object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Endpoint values from the last Set_Appserver call. InicializaServer passes them back to
        /// Set_Appserver on each reconnect.
        /// </summary>
        private string g_servidor;
        private string g_puerto;

        #region IAppServer

        /// <summary>
        /// The catch order matters. FaultException derives from CommunicationException, so a
        /// service-side fault is reported with its own message and never triggers a reconnect. Only
        /// transport failures rebuild the session and resend.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                Object objTemp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is mapped to DBNull.Value, which COM interop marshals as a Null
                // variant rather than an Empty one.
                return objTemp == null ? DBNull.Value : objTemp;
            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException)
            {
                // The session is rebuilt and the call is sent once more. This block catches
                // nothing, so a failure of the second call, or the COMException from a failed
                // login replay, reaches the caller unwrapped.
                InicializaServer();
                object rptTemp = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return rptTemp == null ? DBNull.Value : rptTemp;
            }
            catch (TimeoutException exp)
            {
                // TimeoutException does not derive from CommunicationException, so it needs its
                // own branch. The server may already have applied the delta, so it is not sent
                // again: the session is rebuilt and the timeout is reported.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + exp.Message);
            }
        }


        /// <summary>
        /// The channel takes Params as object[], so the variant is normalized first. A null
        /// CommandText becomes an empty string. A DBNull Params becomes an empty string and is then
        /// wrapped. Any other non-array value is also wrapped in a one-element array.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null)
            {
                CommandText = "";
            }

            if (Params is DBNull)
            {
                Params = "";
            }


            // Example: Params = 5 is sent as { 5 }, Params = DBNull is sent as { "" }, and an
            // object[] passes through as it is.
            object[] parametros;
            if (Params is object[] && !(Params is DBNull))
            {
                parametros = (object[])Params;
            }
            else
            {
                parametros = new object[1];
                parametros[0] = Params;
            }



            try
            {
                Object objTemp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                // After every successful send, on the first try and on each retry path, the
                // caller's Params comes back as an empty string.
                Params = "";
                return objTemp;
            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                Object rptTemp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return rptTemp;
            }
            catch (TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here rebuilds the session and resends the
                // read, just as a lost connection does.
                InicializaServer();
                Object rptTemp = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref parametros, ref OwnerData);
                Params = "";
                return rptTemp;

            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + exp.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] v;
            // A DBNull Data is sent as { "" }. Any other value is cast to object[] before the try
            // block, so a value of the wrong type fails with InvalidCastException instead of a
            // COMException. A null Data passes the cast and is sent as null.
            if (!(Data is DBNull))
            {
                v = (object[])Data;
            }
            else
            {
                v = new object[1];
                v[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, v);
            }
            catch (FaultException exp)
            {

                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, v);
            }
            catch (TimeoutException exp)
            {

                // A timeout is reported without rebuilding the session or resending the request,
                // which is unlike a lost connection just above.
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + exp.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Same rebuild-and-resend-once rule as AS_DataRequest. The request has no
                // arguments to prepare.
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException exp)
            {

                // As in AS_DataRequest, a timeout neither reconnects nor resends.
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + exp.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData goes by ref straight to the channel, so the caller receives whatever
                // value the service returns.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException exp)
            {

                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + exp.Message);
            }
        }

        /// <summary>
        /// Row is sent as received, without the DBNull or array handling that AS_DataRequest
        /// applies. Timeouts are reported without a reconnect.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException exp)
            {

                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + exp.Message);
            }
        }

        /// <summary>
        /// The only AS_ method that never reconnects. A lost connection is reported with the
        /// transport's own message, and the command is not resent.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + exp.Message);
            }
        }

        #endregion

        #region IKNmGnomi
        /// <summary>
        /// Returns the service's result code unchanged. InicializaServer treats 1 as a failed
        /// login.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the cast and before the call. A login that fails or
                // is rejected is therefore still what a later reconnect replays.
                g_data_in = p_data_in;
                object[] ConexionOut;
                // A p_data_in that is not an object[] fails this cast inside the try. It ends in
                // the last catch, which reports only the message, without the type name.
                int Result = com.ProgramLogin((object[])p_data_in, out ConexionOut, out p_txtError);
                p_data_out = ConexionOut;
                return Result;
            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);

            }
            catch (CommunicationException exp)
            {
                // On connection loss or timeout this returns 1, a failed login, with the exception
                // message in p_txtError and 0 in p_data_out; it does not throw.
                p_data_out = 0;
                p_txtError = exp.Message;
                return 1;
            }
            catch (TimeoutException exp)
            {
                p_data_out = 0;
                p_txtError = exp.Message;
                return 1;

            }
            catch (Exception exp)
            {
                // Unlike the AS_ methods, the catch-all here does not prefix the exception type
                // name.
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] dtsIN;

            // A DBNull input is sent as { "" }. Anything else is cast to object[] before the try,
            // so a value of the wrong type surfaces as InvalidCastException.
            if (pDataIN is DBNull)
            {
                dtsIN = new object[1];
                dtsIN[0] = "";
            }
            else
            {
                dtsIN = (object[])pDataIN;
            }

            try
            {
                object[] datasOut;
                int ret = com.Generic(dtsIN, out  datasOut);
                pDataOUT = datasOut;
                return ret;
            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException exp)
            {
                // There is no reconnect here, and com is left as it is. Later calls keep using the
                // same channel until Set_Appserver or a method that reconnects replaces it.
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + Message);

            }
            catch (TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + exp.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Returns the service's DateTime unchanged. In this and the following IKNmGnomi
                // methods the type name and the text are separated by two spaces.
                return com.BuscarFechaServidor();

            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException exp)
            {

                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + exp.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // The contract marks this call as request-reply even though it returns nothing, so
                // service faults and transport errors still arrive in these catch blocks.
                com.ActualizarSalidas(pStCodProg);

            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException exp)
            {

                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + exp.Message);
            }

        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDatosOUT;
                // The cast happens inside the try. A pArrPrograma of the wrong type is therefore
                // reported as a COMException starting with "System.InvalidCastException" followed
                // by two spaces.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDatosOUT);
                // The array result is returned as object so that COM receives it as a variant.
                pDataOUT = pDatosOUT;
            }
            catch (FaultException exp)
            {

                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + exp.Message);
            }
        }


        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Returns the service's integer unchanged. pDataIN follows the same cast rule as
                // in BuscarPathProgramaArreglo.
                return com.GenerarRMT((object[])pDataIN);

            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException exp)
            {

                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exp)
            {

                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (System.Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + exp.Message);
            }


        }


        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // There is no result to return, so the call counts as successful only when no
                // exception is thrown. A lost connection is reported without a reconnect.
                com.AsignaEmpresa((object[])pDataIN);
            }

            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);

            }
            catch (CommunicationException exp)
            {

                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException exp)
            {

                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);
            }
            catch (Exception exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + exp.Message);
            }
        }

        /// <summary>
        /// The only IKNmGnomi method that reconnects. After a lost connection it rebuilds the
        /// session and sends the statement once more.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDatosOUT;
                int iRes = com.EjecutarSQL((object[])pDataIN, out pDatosOUT, out pStError);
                pDataOUT = pDatosOUT;
                return iRes;
            }
            catch (FaultException exp)
            {
                throw new System.Runtime.InteropServices.COMException(exp.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object[] pDatosOUT;
                // pDataIN is cast again for the resend. Failures of this second call are not
                // wrapped and reach the caller as thrown.
                int iRes = com.EjecutarSQL((object[])pDataIN, out pDatosOUT, out pStError);
                pDataOUT = pDatosOUT;
                return iRes;

            }
            catch (TimeoutException exp)
            {
                // The server may already have run the statement, so it is not sent again: the
                // session is rebuilt and the timeout is reported.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + Message);

            }
            catch (Exception exp)
            {

                throw new System.Runtime.InteropServices.COMException(exp.GetType().FullName + "  " + exp.Message);
            }
        }
        #endregion

        /// <summary>
        /// Aborts the previous channel, if any, and replaces it. The values are stored first so
        /// that later reconnects reuse them.
        /// </summary>
        public void Set_Appserver(string servidor, string puerto)
        {
            this.g_servidor = servidor;
            this.g_puerto = puerto;
            // Abort drops the old channel at once whatever its state, so a faulted channel does
            // not throw here as Close would.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // com is assigned only after the new channel has been built. If that construction
            // throws, com still refers to the aborted channel.
            com = new KactusDiscovery.ServiceWrapper<KNmGnomiBD.ServiceReference.IKNmGnomiWCF>(servidor, puerto).Channel;
        }



        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted channel would throw, so a faulted channel is aborted instead.
                // Any other channel gets an orderly Close.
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
    }
}
