// What a COM client of KBpMovAc does: Example.exe HOST PORT USER PROVIDER
using System;
using System.Text;
using KBpMovAcBD;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            KBpMovAc servidor = new KBpMovAc();
            // args[0] is the host and args[1] the port, both passed as text.
            servidor.Set_Appserver(args[0], args[1]);
            object datos;
            string error;
            // The user goes in as the first element of an object array; a result of 1 means
            // refused, with the reason in error.
            if (servidor.ProgramLogin(new object[] { args[2] }, out datos, out error) == 1)
            {
                Console.WriteLine("Login refused: " + error);
                servidor.Dispose();
                return;
            }
            Console.WriteLine("Login: " + string.Join(",", (object[])datos));
            Console.WriteLine("Providers: " + servidor.AS_GetProviderNames());
            int registros;
            // DBNull.Value stands for no parameters; the tests expect it to reach the server as an
            // empty parameter field.
            object parametros = DBNull.Value;
            object owner = null;
            byte[] paquete = (byte[])servidor.AS_GetRecords(args[3], -1, out registros, 0, "", ref parametros, ref owner);
            Console.WriteLine("Records: " + Encoding.UTF8.GetString(paquete));
            Console.WriteLine("Server date: " + servidor.BuscarFechaServidor());
            // Releases the client's channel; calls made after this fail.
            servidor.Dispose();
        }
    }
}
