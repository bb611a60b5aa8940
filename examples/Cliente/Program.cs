// The COM client's part: mono Cliente.exe host:port path usuario
using System;
using KGnUprocBD;

namespace Cliente
{
    class Program
    {
        static void Main(string[] args)
        {
            KGnUproc servidor = new KGnUproc();
            // args[0] is the app server's host:port and args[1] the service's path there, as in
            // the usage line above.
            servidor.Set_Appserver(args[0], args[1]);

            Object datos;
            String error;
            // Login goes first, with args[2] as the user; on success datos is an object array, so
            // it is joined for printing, otherwise it is printed as it came.
            int codigo = servidor.ProgramLogin(new Object[] { args[2] }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + codigo + " " + (datos is Object[] ? String.Join(", ", (Object[])datos) : datos) + " " + error);

            Console.WriteLine("AS_GetProviderNames: " + servidor.AS_GetProviderNames());

            int registros;
            Object parametros = new Object[] { "C01" };
            Object propietario = "";
            // The one-element array supplies the value for :CODIGO, and registros receives the
            // count the server reports.
            Object registrosDatos = servidor.AS_GetRecords("CLIENTES", 10, out registros, 0, "SELECT * FROM CLIENTES WHERE CODIGO = :CODIGO", ref parametros, ref propietario);
            Console.WriteLine("AS_GetRecords: " + registrosDatos + " (" + registros + " registros)");

            Object salida;
            codigo = servidor.EjecutarSQL(new Object[] { "SELECT COUNT(*) FROM EMPRESAS" }, out salida, out error);
            Console.WriteLine("EjecutarSQL: " + codigo + " " + String.Join(", ", (Object[])salida) + " " + error);

            Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
            // Closes KGnUproc's channel, so any call after this fails.
            servidor.Dispose();
        }
    }
}
