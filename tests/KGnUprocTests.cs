using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KGnUprocBD;
using Midas;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KGnUprocBD.Tests
{
    /// <summary>
    /// Each test hosts the app server stand-in on its own free port of 127.0.0.1 and calls
    /// KGnUproc as a COM client does.
    /// </summary>
    public class KGnUprocTests : IDisposable
    {
        private readonly string direccion;
        /// <summary>
        /// Replaced by ReiniciarHost, so Dispose aborts whichever host is current.
        /// </summary>
        private ServiceHost host;
        private readonly KGnUproc servidor = new KGnUproc();

        public KGnUprocTests()
        {
            // Port 0 makes the OS pick a free port; the listener is stopped only to release that
            // port for the host.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            direccion = "127.0.0.1:" + ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = ServidorAplicacion.Abrir(direccion, "KGnUproc");
            servidor.Set_Appserver(direccion, "KGnUproc");
        }

        public void Dispose()
        {
            servidor.Dispose();
            // Abort ends the host at once, without waiting for open sessions to close.
            host.Abort();
        }

        private int Login(string usuario, out Object datos, out string error)
        {
            return servidor.ProgramLogin(new Object[] { usuario }, out datos, out error);
        }

        private void Entrar()
        {
            Object datos;
            string error;
            Assert.Equal(0, Login("ana", out datos, out error));
        }

        private void ReiniciarHost()
        {
            // The new host has no sessions, so its instances start with no user until ProgramLogin
            // runs again.
            host.Close();
            host = ServidorAplicacion.Abrir(direccion, "KGnUproc");
        }

        [Fact]
        public void ProgramLogin_DevuelveDatosDelServidorSuRechazoOElMensajeDelCanal()
        {
            Object datos;
            string error;
            Assert.Equal(0, Login("ana", out datos, out error));
            Assert.Equal("ana", ((Object[])datos)[0]);
            Assert.Equal(2, ((Object[])datos).Length);

            Assert.Equal(1, Login("", out datos, out error));
            Assert.Equal("Usuario no indicado", error);

            host.Close();
            // With no host listening, the channel failure is reported as code 1, datos 0 and a
            // non-empty error, not as an exception.
            Assert.Equal(1, Login("ana", out datos, out error));
            Assert.Equal(0, datos);
            Assert.False(String.IsNullOrEmpty(error));
        }

        [Fact]
        public void LecturaDelProveedor_DevuelveLoQueCalculaElServidor()
        {
            Entrar();
            IAppServer appServer = servidor;
            Object propietario = "dueno";
            // Eco with no parts gives "ana" + "|" + "", that is "ana|".
            Assert.Equal("ana|", appServer.AS_GetProviderNames());
            Assert.Equal("ana|CLIENTES", appServer.AS_GetParams("CLIENTES", ref propietario));
            // DBNull.Value reaches the server as a one-element array whose item joins to "", so
            // Data.Length 1 gives "ana|CLIENTES|1|".
            Assert.Equal("ana|CLIENTES|1|", appServer.AS_DataRequest("CLIENTES", DBNull.Value));
            Assert.Equal("ana|CLIENTES|fila|3", appServer.AS_RowRequest("CLIENTES", "fila", 3, ref propietario));
            // OwnerData comes back unchanged after the round trip.
            Assert.Equal("dueno", propietario);
        }

        [Fact]
        public void AS_GetRecords_EnviaTextoVacioYParametrosComoArreglo()
        {
            Entrar();
            IAppServer appServer = servidor;
            int registros;
            Object propietario = "";
            Object parametros = DBNull.Value;
            // A null CommandText arrives as "" (the empty field between "0" and "1"), and DBNull
            // params as a one-element array; RecsOut echoes Count 5, and Params comes back as "".
            Assert.Equal("ana|CLIENTES|5|0||1|", appServer.AS_GetRecords("CLIENTES", 5, out registros, 0, null, ref parametros, ref propietario));
            Assert.Equal(5, registros);
            Assert.Equal("", parametros);

            parametros = 7;
            // The scalar 7 is wrapped in a one-element array: length 1, joined "7".
            Assert.Equal("ana|CLIENTES|5|0|SELECT|1|7", appServer.AS_GetRecords("CLIENTES", 5, out registros, 0, "SELECT", ref parametros, ref propietario));

            parametros = new Object[] { "a", "b" };
            // An array is sent as it is: length 2, joined "a,b"; Params is again reset to "".
            Assert.Equal("ana|CLIENTES|5|0|SELECT|2|a,b", appServer.AS_GetRecords("CLIENTES", 5, out registros, 0, "SELECT", ref parametros, ref propietario));
            Assert.Equal("", parametros);
        }

        [Fact]
        public void EnvioDeCambios_DevuelveErroresYDBNullSinResultado()
        {
            Entrar();
            IAppServer appServer = servidor;
            int errores;
            Object propietario = "";
            Assert.Equal("ana|CLIENTES|delta|0", appServer.AS_ApplyUpdates("CLIENTES", "delta", 0, out errores, ref propietario));
            Assert.Equal(0, errores);
            Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("CLIENTES", null, 0, out errores, ref propietario));

            Object parametros = "p1";
            appServer.AS_Execute("CLIENTES", "UPDATE", ref parametros, ref propietario);
            Assert.Equal("ana|CLIENTES|UPDATE|p1", parametros);
        }

        [Fact]
        public void EjecutarSQL_DevuelveLaSalidaDelServidor()
        {
            Entrar();
            Object salida;
            string error;
            Assert.Equal(1, servidor.EjecutarSQL(new Object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new Object[] { "ana|SELECT 1" }, salida);
            Assert.Equal("", error);
        }

        [Fact]
        public void Generic_EnviaDBNullComoArregloDeUnTextoVacio()
        {
            Entrar();
            Object salida;
            // DBNull becomes a one-element array, so the count is 1 and the echo is "ana|1|".
            Assert.Equal(1, servidor.Generic(DBNull.Value, out salida));
            Assert.Equal(new Object[] { "ana|1|" }, salida);
            Assert.Equal(2, servidor.Generic(new Object[] { "a", "b" }, out salida));
            Assert.Equal(new Object[] { "ana|2|a,b" }, salida);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveElRelojDelServidor()
        {
            Entrar();
            Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveLasRutasDelServidor()
        {
            Entrar();
            Object salida;
            servidor.BuscarPathProgramaArreglo(new Object[] { "NOMINA" }, "p", "ADM", "U01", out salida);
            // Eco joins the program array and the three strings: "ana|NOMINA|p|ADM|U01".
            Assert.Equal(new Object[] { "ana|NOMINA|p|ADM|U01" }, salida);
        }

        [Fact]
        public void AsignaEmpresaActualizarSalidasYGenerarRMT_LleganAlServidor()
        {
            Assert.Throws<COMException>(() => servidor.AsignaEmpresa(new Object[] { "E01" }));
            Assert.Throws<COMException>(() => servidor.ActualizarSalidas("NOMINA"));
            Entrar();
            servidor.AsignaEmpresa(new Object[] { "E01" });
            servidor.ActualizarSalidas("NOMINA");
            // GenerarRMT returns the array length, here 2.
            Assert.Equal(2, servidor.GenerarRMT(new Object[] { "a", "b" }));
        }

        [Fact]
        public void ErroresDelServidor_LleganComoCOMException()
        {
            COMException exc = Assert.Throws<COMException>(() => servidor.AS_GetProviderNames());
            // The fault's text becomes the COMException's message as it is.
            Assert.Equal("Sesion sin login: llame primero a ProgramLogin", exc.Message);
            Entrar();
            exc = Assert.Throws<COMException>(() => servidor.GenerarRMT("no es arreglo"));
            // The message starts with the exception type's name followed by two spaces.
            Assert.StartsWith("System.InvalidCastException  ", exc.Message);
        }

        [Fact]
        public void ConexionPerdida_IngresaDeNuevoYRepiteLaLlamada()
        {
            Entrar();
            IAppServer appServer = servidor;
            int cantidad;
            Object parametros = DBNull.Value, propietario = "";
            Object salida;
            string error;

            ReiniciarHost();
            // The new host knows no user, so an echo starting "ana|" shows that KGnUproc logged in
            // again as "ana" and repeated the call.
            Assert.Equal("ana|CLIENTES|5|0||1|", appServer.AS_GetRecords("CLIENTES", 5, out cantidad, 0, null, ref parametros, ref propietario));

            // Under Mono the first call after a restart times out: the update and the statement
            // are not sent again, but the next call runs on the new login.
            ReiniciarHost();
            COMException exc = Assert.Throws<COMException>(() => appServer.AS_ApplyUpdates("CLIENTES", "delta", 0, out cantidad, ref propietario));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", exc.Message);
            Assert.Equal("ana|CLIENTES|delta|0", appServer.AS_ApplyUpdates("CLIENTES", "delta", 0, out cantidad, ref propietario));
            ReiniciarHost();
            exc = Assert.Throws<COMException>(() => servidor.EjecutarSQL(new Object[] { "SELECT 1" }, out salida, out error));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", exc.Message);
            Assert.Equal(1, servidor.EjecutarSQL(new Object[] { "SELECT 1" }, out salida, out error));
            Assert.Equal(new Object[] { "ana|SELECT 1" }, salida);

            ReiniciarHost();
            // Generic is checked only for the timeout on the first call after a restart.
            exc = Assert.Throws<COMException>(() => servidor.Generic(DBNull.Value, out salida));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", exc.Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Entrar();
            servidor.Dispose();
            Object salida;
            COMException exc = Assert.Throws<COMException>(() => servidor.Generic(DBNull.Value, out salida));
            // Once disposed, a call fails with a COMException whose message starts with the
            // ObjectDisposedException's type name.
            Assert.StartsWith("System.ObjectDisposedException", exc.Message);
        }
    }
}
