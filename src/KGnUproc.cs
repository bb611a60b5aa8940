/*
 * Exposes to COM a proxy that forwards each call to a session-bound WCF service channel held in
 * com. On the way in it converts COM variant arguments to object arrays, and it returns the
 * service's results as plain objects. Set_Appserver must run first to build the channel, and
 * ProgramLogin next, since its input is kept for later re-logins. Every method turns service
 * faults and other errors into COMException. On a dropped connection, the AS_ calls other than
 * AS_Execute, and EjecutarSQL, rebuild the channel, log in again with the saved data and repeat
 * the call once.
 */
using System;
using KactusDiscovery;
using Midas;
using System.ServiceModel;
using System.Runtime.InteropServices;
using KGnUprocBD.ServiceReference;

namespace KGnUprocBD{
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("2D6BE110-1211-4FA3-A07E-A1D00AB530DD"), ProgId("KGnUprocBD.KGnUproc")]
    public class KGnUproc: IKGnUproc, IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs. A call made before that raises a NullReferenceException
        /// inside the try, which the general catch turns into a COMException whose text begins with
        /// "System.NullReferenceException". ProgramLogin instead reports only the exception's
        /// message.
        /// </summary>
        private IKGnUprocWCF com;
        /// <summary>
        /// Input of the last ProgramLogin call, replayed by InicializaServer to open a new server
        /// session on a fresh channel.
        /// </summary>
        private Object g_data_in;
        /// <summary>
        /// Receives the output of the replayed login. Of these two fields only g_Txterror is read,
        /// as the text of the COMException raised when the re-login fails.
        /// </summary>
        private Object g_data_out;
        private String g_Txterror;
        /// <summary>
        /// Address and route from the last Set_Appserver, kept so InicializaServer can rebuild the
        /// channel without the caller.
        /// </summary>
        private String g_direccion;
        private String g_ruta;
        /// <summary>
        /// Appended after the exception type name when a call times out or, in methods that do not
        /// log in again, loses its connection. Generic and the AS_ methods put it directly after
        /// the type name. The methods from BuscarFechaServidor on separate the two with two spaces.
        /// </summary>
        private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KGnUproc() { }

        /// <summary>
        /// Set_Appserver runs before the login so that the replayed login travels over the new
        /// channel rather than the broken one, and the next call then runs in a fresh server
        /// session.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_direccion, g_ruta);
            // ProgramLogin reports any failure with 1, a dropped connection or timeout during this
            // re-login included.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                // A FaultException during the re-login already leaves ProgramLogin as a
                // COMException and propagates from here unchanged. Only the failure code 1 reaches
                // this throw.
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(String pStDireccion, String pStRuta)
        {
            g_direccion = pStDireccion;
            g_ruta = pStRuta;

            // Aborts the channel it replaces; each re-login through InicializaServer also passes
            // through here.
            if (com != null)
                ((IClientChannel)com).Abort();
            // Only the wrapper's Channel is kept. The casts to IClientChannel in Set_Appserver and
            // Dispose rely on that channel also implementing IClientChannel.
            com = new ServiceWrapper<IKGnUprocWCF>(pStDireccion, pStRuta).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A dropped connection triggers one re-login and one repeat of the call; a failure on
        /// that repeat escapes as a raw .NET exception, not a COMException. A timeout logs in again
        /// but is not repeated, since the server may already have applied the update.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object return_data;
            try
            {                
                // FaultException derives from CommunicationException, so its catch must come first
                // for server faults to be reported as COMException instead of starting a re-login.
                // TimeoutException is not a CommunicationException and needs its own catch.
                return_data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                
                // A null result is returned as DBNull.Value, which COM receives as a null variant
                // rather than an empty one.
                if (return_data == null)
                    return DBNull.Value;
                else
                    return return_data;
            }
            catch (System.ServiceModel.FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                                
                return_data = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (return_data == null)
                    return DBNull.Value;
                else
                    return return_data;
            }
            catch (TimeoutException exc)
            {
                InicializaServer();

                throw new COMException(exc.GetType().FullName + MensajeInactividad);
            }
            catch (Exception exc)
            {
                // Exceptions raised inside the catch blocks above, by InicializaServer or by the
                // repeated call, are not caught here and leave the method directly.
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }
        
        /// <summary>
        /// The service always receives Params as an object array. An array passes through
        /// unchanged, DBNull becomes "" and is then wrapped, and any other value is wrapped alone;
        /// for example, 5 becomes {5} and DBNull becomes {""}. Unlike AS_ApplyUpdates, a timeout
        /// here also logs in again and repeats the call once.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";

            if (Params is System.DBNull)
                Params = "";

            if ((Params is System.Object[]) && !(Params is System.DBNull))
            {
                System.Object[] auxParams = (System.Object[])Params;
                Object return_data;
                try
                {                    
                    return_data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref auxParams, ref OwnerData);
                    
                    // The caller always gets "" back in Params. Whatever the service returned
                    // through auxParams is not copied back to it.
                    Params = "";
                    return return_data;
                }
                catch (System.ServiceModel.FaultException fexc)
                {
                    throw new COMException(fexc.Message);
                }
                catch (System.ServiceModel.CommunicationException)
                {
                    InicializaServer();

                    return_data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref auxParams, ref OwnerData);

                    Params = "";

                    return return_data;
                }
                catch (TimeoutException)
                {
                    InicializaServer();

                    return_data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref auxParams, ref OwnerData);

                    Params = "";

                    return return_data;
                }
                catch (Exception exc)
                {
                    throw new COMException(exc.GetType().FullName + exc.Message);
                }
            }
            else
            {
                // Reached for DBNull (already turned into "") and for any non-array value, so the
                // service never receives a bare scalar.
                System.Object[] auxParams = new object[1];
                auxParams[0] = Params;
                Object return_data;
                try
                {
                    return_data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref auxParams, ref OwnerData);
                    
                    Params = "";
                    return return_data;
                }
                catch (System.ServiceModel.FaultException fexc)
                {
                    throw new COMException(fexc.Message);
                }
                catch (System.ServiceModel.CommunicationException)
                {
                    InicializaServer();

                    return_data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref auxParams, ref OwnerData);
                                        
                    Params = "";
                    return return_data;
                }
                catch (TimeoutException)
                {
                    InicializaServer();

                    return_data = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref auxParams, ref OwnerData);
                    
                    Params = "";
                    return return_data;
                }
                catch (Exception exc)
                {
                    throw new COMException(exc.GetType().FullName + exc.Message);
                }
            }
        }

        /// <summary>
        /// Data must be DBNull or an object array, and DBNull is sent as {""}. The cast sits
        /// outside the try, so any other type raises an InvalidCastException that is not turned
        /// into a COMException. A dropped connection logs in again and repeats the call once, while
        /// a timeout only raises the inactivity message.
        /// </summary>
        public Object AS_DataRequest(System.String ProviderName, Object Data)
        {
            System.Object[] auxData;
            if (!(Data is System.DBNull))
            {
                auxData = (System.Object[])Data;
            }
            else
            {
                auxData = new System.Object[1];
                auxData[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, auxData);
            }
            catch (System.ServiceModel.FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                // This repeat is outside any try, so a second failure leaves as a raw .NET
                // exception.
                return com.AS_DataRequest(ProviderName, auxData);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + MensajeInactividad);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Follows the same rules as AS_DataRequest without any argument conversion: one re-login
        /// and repeat on a dropped connection, and the inactivity message on a timeout.
        /// </summary>
        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                return com.AS_GetProviderNames();
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + MensajeInactividad);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// OwnerData travels to the service and back by reference, on the repeated call as well as
        /// the first.
        /// </summary>
        public Object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                return com.AS_GetParams(ProviderName, ref OwnerData);                                
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + MensajeInactividad);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Row and OwnerData reach the service unconverted. Retry and error handling match
        /// AS_GetParams.
        /// </summary>
        public Object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);                
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + MensajeInactividad);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Nothing is retried here: a dropped connection is reported with its own message and
        /// without the type name, and neither it nor a timeout causes a re-login.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);                
            }
            catch (System.ServiceModel.FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + MensajeInactividad);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// The input is recorded before anything can fail, so even a login that throws leaves
        /// g_data_in set for later replays. The cast is inside the try, so non-array input becomes
        /// a COMException carrying only the cast's message. The service's return value passes
        /// through unchanged, and InicializaServer treats 1 as failure.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;
                                
                // A null p_data_in casts to a null array and is sent as null.
                object[] objData_in = (object[])p_data_in;
                object[] objData_out;
                
                int val = com.ProgramLogin(objData_in, out objData_out, out p_txtError);                

                // The array is handed back as a plain Object so COM sees it as a variant.
                p_data_out = objData_out;
                return val;
            }
            catch (System.ServiceModel.FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Connection failures and timeouts return the failure code 1 with the error text,
                // not a COMException; p_data_out becomes the integer 0, not an array.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 1;
            }
            catch (TimeoutException exc)
            {
                p_data_out = 0;
                p_txtError = exc.Message;
                return 1;
            }
            catch (Exception exc)
            {
                throw new COMException(exc.Message);
            }
        }

        /// <summary>
        /// As in AS_DataRequest, DBNull is sent as {""}. Any other input must be an object array,
        /// and the cast stands outside the try, so a wrong type escapes as a raw
        /// InvalidCastException.
        /// </summary>
        public int Generic(Object pDataIN, out Object pDataOUT)
        {
            Object[] auxIn;
            Object[] auxOut;

            // Unlike the AS_ calls and EjecutarSQL, the methods from here on do not log in again,
            // and the COM caller sees the type name plus the session-expired text.
            if (pDataIN is System.DBNull)
            {
                auxIn = new Object[1];
                auxIn[0] = "";
            }
            else
                auxIn = (System.Object[])pDataIN;

            try
            {
                int val = com.Generic(auxIn, out auxOut);                
                
                pDataOUT = auxOut;
                return val;
            }
            catch (System.ServiceModel.FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // A dropped connection and a timeout produce the same text, the exception type
                // name followed by the inactivity message.
                throw new COMException(ex.GetType().FullName + MensajeInactividad);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + MensajeInactividad);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + exc.Message);
            }
        }

        /// <summary>
        /// Returns the DateTime the service sends, unchanged. Errors carry the type name, two
        /// spaces and then either the inactivity text or the exception's own message.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        /// <summary>
        /// Passes the code string to the service unchanged. Error handling matches
        /// BuscarFechaServidor, with no re-login.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        /// <summary>
        /// The cast is inside the try, so non-array input becomes a COMException reading
        /// "System.InvalidCastException" followed by two spaces and the cast's message. pDataOUT is
        /// set only when the service call succeeds.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                Object[] auxArr = (object[])pArrPrograma;
                Object[] auxArr2;

                com.BuscarPathProgramaArreglo(auxArr, pStParams, pStTipUsua, pStCodUsua, out auxArr2);

                pDataOUT = auxArr2;
            }
            catch (System.ServiceModel.FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        /// <summary>
        /// The service's integer result is returned unchanged. A non-array input fails as in
        /// BuscarPathProgramaArreglo.
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                Object[] auxIn = (object[])pDataIN;

                return com.GenerarRMT(auxIn);
            }
            catch (System.ServiceModel.FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        /// <summary>
        /// Sends the converted array and returns nothing. Errors follow the same two-space format
        /// as the methods above.
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                Object[] auxIn = (object[])pDataIN;

                com.AsignaEmpresa(auxIn);
            }
            catch (System.ServiceModel.FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (TimeoutException exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception exc)
            {
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        /// <summary>
        /// Of the methods after the AS_ calls, only this one logs in again. A dropped connection
        /// leads to one re-login and a repeat, and that repeat sits outside any try, so a second
        /// failure escapes as a raw .NET exception.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            Object[] auxIn;
            Object[] auxOut;
            try
            {
                auxIn = (object[])pDataIN;
                int val = com.EjecutarSQL(auxIn, out auxOut, out pStError);
                
                pDataOUT = auxOut;
                return val;
            }
            catch (System.ServiceModel.FaultException fexc)
            {
                throw new COMException(fexc.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                // auxIn is assigned again because C# does not treat the assignment made inside the
                // try as definite within a catch block.
                auxIn = (object[])pDataIN;
                int val = com.EjecutarSQL(auxIn, out auxOut, out pStError);                
                pDataOUT = auxOut;
                return val;
            }
            catch (TimeoutException exc)
            {
                InicializaServer();

                // Not repeated: the statement may already have run on the server.
                throw new COMException(exc.GetType().FullName + "  " + MensajeInactividad);
            }
            catch (Exception exc)
            {
                // Reaches COM as the type name, two spaces and the original message.
                throw new COMException(exc.GetType().FullName + "  " + exc.Message);
            }
        }

        /// <summary>
        /// A faulted channel throws on Close, so it is aborted instead; Set_Appserver already
        /// aborted those replaced by re-login.
        /// </summary>
        public void Dispose()
        {
            // com is still null if Set_Appserver never ran, and Dispose then does nothing.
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
    }
}
