// Stand-in for the Kactus application server, which can't be had here: it hosts the contract
// IKBpMovAcWCF over net.tcp and answers each call from its request, so that KBpMovAc runs for real.
// Run: KBpMovAcServer.exe PORT [PROVIDER...]; it stops when its standard input ends.
using System;
using System.ServiceModel;
using System.Text;
using KBpMovAcBD.ServiceReference;

namespace KBpMovAcServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KBpMovAcService : IKBpMovAcWCF
    {
        private static string[] proveedores = new string[0];
        private bool conectado;

        public static ServiceHost Open(int port, string[] providers)
        {
            proveedores = providers;
            ServiceHost host = new ServiceHost(typeof(KBpMovAcService));
            host.AddServiceEndpoint(typeof(IKBpMovAcWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/IKBpMovAcWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            string[] providers = new string[args.Length - 1];
            Array.Copy(args, 1, providers, 0, providers.Length);
            ServiceHost host = Open(int.Parse(args[0]), providers);
            Console.WriteLine("KBpMovAcServer listening on net.tcp://localhost:" + args[0] + "/IKBpMovAcWCF");
            while (Console.In.ReadLine() != null)
            {
            }
            host.Close();
        }

        private void Verificar()
        {
            if (!this.conectado)
            {
                throw new FaultException("La sesion no ha iniciado: llame primero a ProgramLogin");
            }
        }

        private static string Texto(object[] datos)
        {
            return datos == null ? "" : string.Join(",", datos);
        }

        private static int Contar(object[] datos)
        {
            return datos == null ? 0 : datos.Length;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "Usuario no informado";
                return 1;
            }
            this.conectado = true;
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            this.Verificar();
            ErrorCount = 0;
            return Delta;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            this.Verificar();
            RecsOut = Contar(Params);
            return Encoding.UTF8.GetBytes(ProviderName + "|" + CommandText + "|" + Texto(Params));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            this.Verificar();
            return ProviderName + "|" + Texto(Data);
        }

        public object AS_GetProviderNames()
        {
            this.Verificar();
            return string.Join(",", proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            this.Verificar();
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            this.Verificar();
            return ProviderName + "|" + Row + "|" + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            this.Verificar();
            Console.WriteLine("AS_Execute " + ProviderName + " " + CommandText + " " + Params);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            this.Verificar();
            pDataOUT = pDataIN;
            return Contar(pDataIN);
        }

        public DateTime BuscarFechaServidor()
        {
            this.Verificar();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            this.Verificar();
            Console.WriteLine("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            this.Verificar();
            pDataOUT = new object[Contar(pArrPrograma)];
            for (int i = 0; i < pDataOUT.Length; i++)
            {
                pDataOUT[i] = @"C:\Kactus\" + pArrPrograma[i] + ".exe";
            }
        }

        public int GenerarRMT(object[] pDataIN)
        {
            this.Verificar();
            return Contar(pDataIN);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            this.Verificar();
            Console.WriteLine("AsignaEmpresa " + Texto(pDataIN));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            this.Verificar();
            pStError = "";
            pDataOUT = pDataIN;
            return Contar(pDataIN);
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return this.EjecutarSQL(pDataIn, out pDataOut, out pStError);
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return this.EjecutarSQL(pDataIn, out pDataOut, out pStError);
        }
    }
}
