using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using AppServer;
using KGnUprocBD;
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
        private ServiceHost host;
        private readonly KGnUproc servidor = new KGnUproc();

        public KGnUprocTests()
        {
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
            host.Abort();
        }

        private int Login(string usuario, out Object datos, out string error)
        {
            return servidor.ProgramLogin(new Object[] { usuario }, out datos, out error);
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
            Assert.Equal(0, Login("ana", out datos, out error));
            Assert.Equal(0, datos);
            Assert.False(String.IsNullOrEmpty(error));
        }
    }
}
