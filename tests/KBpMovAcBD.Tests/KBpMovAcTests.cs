/*
 * Each fact gets its own client, host and port, because xUnit builds a new instance of this class
 * per test, with the constructor as setup and Dispose as teardown. Most facts call Login first,
 * since the server faults every other call on a session that has not logged in. PerderConexion
 * imitates a dropped link by tearing the host down and reopening it on the same port. Capturar can
 * read the server's console trace only because the host lives in this process.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KBpMovAcBD;
using KBpMovAcServer;
using Xunit;

namespace KBpMovAcBD.Tests
{
    // Drives KBpMovAc as a COM client does, against the stand-in server opened in-process on a free port.
    public class KBpMovAcTests : IDisposable
    {
        /// <summary>
        /// Handed to the server at Open; AS_GetProviderNames is expected to return them joined with
        /// commas, in this order.
        /// </summary>
        private readonly string[] proveedores = { "dsEmpleados", "dsCargos" };
        private readonly int port;
        private ServiceHost host;
        private readonly KBpMovAc servidor = new KBpMovAc();
        /// <summary>
        /// Kept as one shared array rather than rebuilt per call, so that blanking its user in
        /// LostConnectionReconnectsAndLogsInAgain is expected to make the client's own re-login
        /// fail.
        /// </summary>
        private readonly object[] usuario = { "ana" };

        public KBpMovAcTests()
        {
            // Binding to port 0 lets the OS pick a free port, which is read back and released so
            // the service host can take it.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            this.port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            this.host = KBpMovAcService.Open(this.port, this.proveedores);
            this.servidor.Set_Appserver("localhost", this.port.ToString());
        }

        public void Dispose()
        {
            // Abort rather than Close, so open sessions are dropped at once instead of being shut
            // down gracefully.
            this.host.Abort();
        }

        private void Login()
        {
            object datos;
            string error;
            Assert.Equal(0, this.servidor.ProgramLogin(this.usuario, out datos, out error));
        }

        private void PerderConexion()
        {
            // The client's channel is cut, and any session on the reopened host starts logged out,
            // because the server keeps its login flag per session.
            this.host.Abort();
            this.host = KBpMovAcService.Open(this.port, this.proveedores);
        }

        /// <summary>
        /// Swaps Console.Out for a StringWriter while the call runs and restores it in finally, so
        /// a call that throws still leaves the console as it was.
        /// </summary>
        private static string Capturar(Action llamada)
        {
            TextWriter anterior = Console.Out;
            StringWriter salida = new StringWriter();
            Console.SetOut(salida);
            try
            {
                llamada();
            }
            finally
            {
                Console.SetOut(anterior);
            }
            return salida.ToString();
        }

        [Fact]
        public void LogsInAndListsProviders()
        {
            object datos;
            string error;
            // An empty user name is refused with result 1 and the server's text in error, not with
            // an exception.
            Assert.Equal(1, this.servidor.ProgramLogin(new object[] { "" }, out datos, out error));
            Assert.Equal("Usuario no informado", error);

            Assert.Equal(0, this.servidor.ProgramLogin(this.usuario, out datos, out error));
            Assert.Equal(this.usuario, (object[])datos);
            Assert.Equal("dsEmpleados,dsCargos", this.servidor.AS_GetProviderNames());
        }

        [Fact]
        public void GetRecordsSendsParamsAsAnArray()
        {
            this.Login();
            int recs;
            object owner = null;
            // An object array in the Params slot reaches the server as two parameters, which it
            // counts and joins.
            object parametros = new object[] { "1", "2" };
            object paquete = this.servidor.AS_GetRecords("dsEmpleados", -1, out recs, 0, null, ref parametros, ref owner);
            Assert.Equal("dsEmpleados||1,2", Encoding.UTF8.GetString((byte[])paquete));
            Assert.Equal(2, recs);
            // The client is expected to hand back an empty string here, not the array it sent.
            Assert.Equal("", parametros);

            // A single non-array value is expected to be wrapped as a one-element array, hence a
            // count of 1.
            parametros = "7";
            paquete = this.servidor.AS_GetRecords("dsEmpleados", -1, out recs, 0, "select", ref parametros, ref owner);
            Assert.Equal("dsEmpleados|select|7", Encoding.UTF8.GetString((byte[])paquete));
            Assert.Equal(1, recs);

            // DBNull.Value is expected to reach the server as no parameters, leaving the last
            // field empty.
            parametros = DBNull.Value;
            paquete = this.servidor.AS_GetRecords("dsEmpleados", -1, out recs, 0, "", ref parametros, ref owner);
            Assert.Equal("dsEmpleados||", Encoding.UTF8.GetString((byte[])paquete));
        }

        [Fact]
        public void ApplyUpdatesReturnsTheAnswerOrDBNull()
        {
            this.Login();
            int errores;
            object owner = null;
            Assert.Equal("delta", this.servidor.AS_ApplyUpdates("dsCargos", "delta", 0, out errores, ref owner));
            Assert.Equal(0, errores);
            // A null delta is expected to come back as DBNull.Value rather than null.
            Assert.Equal(DBNull.Value, this.servidor.AS_ApplyUpdates("dsCargos", null, 0, out errores, ref owner));
        }

        [Fact]
        public void ProviderParamsDataAndRowRequests()
        {
            this.Login();
            object owner = null;
            Assert.Equal("dsCargos", this.servidor.AS_GetParams("dsCargos", ref owner));
            Assert.Equal("dsCargos|a,b", this.servidor.AS_DataRequest("dsCargos", new object[] { "a", "b" }));
            Assert.Equal("dsCargos|", this.servidor.AS_DataRequest("dsCargos", DBNull.Value));
            Assert.Equal("dsCargos|fila|2", this.servidor.AS_RowRequest("dsCargos", "fila", 2, ref owner));
        }

        [Fact]
        public void ExecuteRunsOnTheServerAndFailsAsComException()
        {
            this.Login();
            object parametros = "5";
            object owner = null;
            string salida = Capturar(() => this.servidor.AS_Execute("dsCargos", "delete", ref parametros, ref owner));
            Assert.Contains("AS_Execute dsCargos delete 5", salida);

            // Once the link is cut, AS_Execute is expected to fail with a COMException rather than
            // a WCF exception.
            this.PerderConexion();
            Assert.Throws<COMException>(() => this.servidor.AS_Execute("dsCargos", "delete", ref parametros, ref owner));
        }

        [Fact]
        public void GenericSendsDBNullAsEmptyString()
        {
            this.Login();
            object datos;
            Assert.Equal(2, this.servidor.Generic(new object[] { "x", "y" }, out datos));
            Assert.Equal(new object[] { "x", "y" }, (object[])datos);
            // DBNull is expected to be sent as a one-element array holding an empty string, so the
            // server counts 1 and echoes that array.
            Assert.Equal(1, this.servidor.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, (object[])datos);
        }

        [Fact]
        public void KactusCalls()
        {
            this.Login();
            // The server returns DateTime.Now in this same process, so its date must lie within a
            // minute of the local clock.
            Assert.True(Math.Abs((this.servidor.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
            Assert.Contains("ActualizarSalidas NOM01", Capturar(() => this.servidor.ActualizarSalidas("NOM01")));
            Assert.Contains("AsignaEmpresa 420,Kactus", Capturar(() => this.servidor.AsignaEmpresa(new object[] { "420", "Kactus" })));

            object datos;
            this.servidor.BuscarPathProgramaArreglo(new object[] { "NOM01", "NOM02" }, "", "U", "ana", out datos);
            Assert.Equal(new object[] { @"C:\Kactus\NOM01.exe", @"C:\Kactus\NOM02.exe" }, (object[])datos);
            Assert.Equal(3, this.servidor.GenerarRMT(new object[] { "a", "b", "c" }));

            string error;
            // The server returns the number of input elements and echoes them; Procesar and
            // Progreso go through EjecutarSQL, so they give 2 and 1.
            Assert.Equal(1, this.servidor.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            Assert.Equal(new object[] { "select 1" }, (object[])datos);
            Assert.Equal(2, this.servidor.Procesar(new object[] { "p", "q" }, out datos, out error));
            Assert.Equal(new object[] { "p", "q" }, (object[])datos);
            Assert.Equal(1, this.servidor.Progreso(new object[] { "50" }, out datos, out error));
            Assert.Equal(new object[] { "50" }, (object[])datos);
        }

        [Fact]
        public void ServerFaultIsComExceptionWithItsMessage()
        {
            // Without a login the server's Verificar faults; the client is expected to rethrow it
            // as a COMException with the fault's text unchanged.
            COMException e = Assert.Throws<COMException>(() => this.servidor.AS_GetProviderNames());
            Assert.Equal("La sesion no ha iniciado: llame primero a ProgramLogin", e.Message);
        }

        [Fact]
        public void LostConnectionReconnectsAndLogsInAgain()
        {
            this.Login();
            this.PerderConexion();
            int recs;
            object parametros = "1";
            object owner = null;
            // After the cut the client is expected to reconnect and log in again with its earlier
            // user before retrying, so the records still come back.
            object paquete = this.servidor.AS_GetRecords("dsEmpleados", -1, out recs, 0, "", ref parametros, ref owner);
            Assert.Equal("dsEmpleados||1", Encoding.UTF8.GetString((byte[])paquete));

            // With the user blanked, that automatic re-login is refused, and the refusal text is
            // expected as the COMException message.
            this.usuario[0] = "";
            this.PerderConexion();
            object datos;
            string error;
            COMException e = Assert.Throws<COMException>(() => this.servidor.EjecutarSQL(new object[] { "select 1" }, out datos, out error));
            Assert.Equal("Usuario no informado", e.Message);
        }

        [Fact]
        public void LostConnectionWithoutReconnect()
        {
            this.Login();
            object datos;
            string error;
            this.PerderConexion();
            // ProgramLogin and Procesar are expected not to reconnect: they report the lost link
            // as result 0 with a non-empty error, while Generic throws with the idle-timeout text.
            Assert.Equal(0, this.servidor.ProgramLogin(this.usuario, out datos, out error));
            Assert.NotEmpty(error);

            // Calling Set_Appserver again gives the client a working connection before the next
            // case.
            this.servidor.Set_Appserver("localhost", this.port.ToString());
            this.Login();
            this.PerderConexion();
            Assert.Equal(0, this.servidor.Procesar(new object[] { "p" }, out datos, out error));
            Assert.NotEmpty(error);

            this.servidor.Set_Appserver("localhost", this.port.ToString());
            this.Login();
            this.PerderConexion();
            COMException e = Assert.Throws<COMException>(() => this.servidor.Generic(new object[] { "x" }, out datos));
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", e.Message);
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            this.Login();
            this.servidor.Dispose();
            // After Dispose the client's channel is closed, so further calls are expected to fail
            // as COMException.
            Assert.Throws<COMException>(() => this.servidor.BuscarFechaServidor());
        }
    }
}
