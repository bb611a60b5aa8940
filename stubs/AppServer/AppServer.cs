// Stand-in for the remote app server that KGnUproc reaches over WCF: it hosts
// ServiceReference.IKGnUprocWCF at net.tcp://{host:port}/{path} and answers each call from its
// own arguments and the session's user, with no storage and no database.
// Start: mono AppServer.exe host:port path (runs until it is stopped).
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KGnUprocBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorAplicacion : IKGnUprocWCF
    {
        private string usuario;

        public static ServiceHost Abrir(String hostPuerto, String ruta)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorAplicacion));
            host.AddServiceEndpoint(typeof(IKGnUprocWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://" + hostPuerto + "/" + ruta);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Abrir(args[0], args[1]);
            Console.WriteLine("Servidor en net.tcp://" + args[0] + "/" + args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        private string Eco(params object[] partes)
        {
            if (usuario == null)
                throw new FaultException("Sesion sin login: llame primero a ProgramLogin");
            return usuario + "|" + String.Join("|", partes.Select(p => p == null ? "null" : p is object[] ? String.Join(",", (object[])p) : Convert.ToString(p)));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length == 0 || String.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Usuario no indicado";
                return 1;
            }
            usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { usuario, Guid.NewGuid().ToString() };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            string eco = Eco(ProviderName, Delta, MaxErrors);
            ErrorCount = 0;
            return Delta == null ? null : eco;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RecsOut = Count;
            return Eco(ProviderName, Count, Options, CommandText, Params.Length, Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Eco(ProviderName, Data.Length, Data);
        }

        public object AS_GetProviderNames()
        {
            return Eco();
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Eco(ProviderName);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Eco(ProviderName, Row, RequestType);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Params = Eco(ProviderName, CommandText, Params);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { Eco(pDataIN.Length, pDataIN) };
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Eco();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Eco(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = new object[] { Eco(pArrPrograma, pStParams, pStTipUsua, pStCodUsua) };
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Eco(pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Eco(pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[] { Eco(pDataIN) };
            pStError = "";
            return pDataIN.Length;
        }
    }
}
