using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmGnomiBD;
using Xunit;

namespace KNmGnomiBD.Tests
{
    /// <summary>
    /// Calls KNmGnomi as a COM client does, through IKNmGnomi and Midas.IAppServer, against the
    /// stand-in server hosted in this process on a free loopback port.
    /// </summary>
    public class KNmGnomiTests : IDisposable
    {
        private readonly int port;
        private ServiceHost host;
        private readonly KNmGnomi gnomi = new KNmGnomi();
        private readonly IKNmGnomi client;
        private readonly Midas.IAppServer appServer;
        private object dataOut, ownerData = "owner";
        private string error;
        private int count;

        public KNmGnomiTests()
        {
            // Port 0 lets the operating system pick a free port, which is read back below.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The listener is stopped so that the ServiceHost can bind the same port.
            listener.Stop();
            host = AppServerService.Open(port);
            client = gnomi;
            appServer = gnomi;
        }

        public void Dispose()
        {
            // Abort drops the host at once without waiting for open sessions, including a call
            // still sleeping after ReplyLate.
            host.Abort();
        }

        private void Login(string user)
        {
            client.Set_Appserver("localhost", port.ToString());
            Assert.Equal(0, client.ProgramLogin(new object[] { user, "secreto" }, out dataOut, out error));
        }

        [Fact]
        public void CallBeforeSetAppserverFailsAsCOMException()
        {
            // No Set_Appserver has been called on this fresh KNmGnomi, so the call is expected to
            // fail as a COMException.
            Assert.Throws<COMException>(() => client.BuscarFechaServidor());
        }

        [Fact]
        public void GenericGivenNeitherArrayNorDBNullThrowsInvalidCastUnwrapped()
        {
            // A plain string is neither an object array nor DBNull, and the cast error is expected
            // to arrive as itself, not wrapped in a COMException.
            Assert.Throws<InvalidCastException>(() => client.Generic("x", out dataOut));
        }

        [Fact]
        public void ProgramLoginGivesOutDataOrTheErrorText()
        {
            Login("ana");
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal(1, client.ProgramLogin(new object[] { "", "secreto" }, out dataOut, out error));
            Assert.Equal("Falta el usuario", error);
        }

        [Fact]
        public void GenericCarriesUserAndCompanyAfterAsignaEmpresa()
        {
            Login("ana");
            client.AsignaEmpresa(new object[] { "01" });
            Assert.Equal(0, client.Generic(new object[] { "saldo", 5 }, out dataOut));
            Assert.Equal(new object[] { "ana", "01", "saldo", 5 }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidorGivesServerTime()
        {
            Login("ana");
            DateTime before = DateTime.Now;
            DateTime date = client.BuscarFechaServidor();
            // The server runs on this machine and is read between before and the later
            // DateTime.Now, so its time must fall in that range.
            Assert.InRange(date, before, DateTime.Now);
        }

        [Fact]
        public void EjecutarSQLGivesResultOrTheErrorText()
        {
            Login("ana");
            client.AsignaEmpresa(new object[] { "01" });
            Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT ?", 7 }, out dataOut, out error));
            Assert.Equal(new object[] { "01", "SELECT ?", 7 }, dataOut);
            Assert.Equal(1, client.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Sentencia vacía", error);
            // A statement answered after the timeout is reported, not sent again.
            AppServerService.ReplyLate = true;
            // The server sleeps 70 seconds, past the client's one-minute timeout, so this test
            // takes about a minute.
            Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "UPDATE t", 1 }, out dataOut, out error));
        }

        [Fact]
        public void ProgramPathsRMTAndExits()
        {
            Login("luis");
            client.BuscarPathProgramaArreglo(new object[] { "NmNomina", "NmLiquid" }, "-e01", "A", "luis", out dataOut);
            Assert.Equal(new object[] { "NmNomina/-e01", "NmLiquid/-e01" }, dataOut);
            Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));
            client.ActualizarSalidas("NmNomina");
            // Server threads add to Exits under this same lock.
            lock (AppServerService.Exits)
            {
                Assert.Contains("luis NmNomina", AppServerService.Exits);
            }
        }

        [Fact]
        public void ApplyUpdatesThenGetRecords()
        {
            Login("ana");
            object owner = new object[] { "lote", 1 };
            Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("Updates", new object[] { 1001, "Ana" }, 0, out count, ref owner));
            Assert.Equal(0, count);
            object parameters = new object[] { "cod_empl", 1001 };
            object records = appServer.AS_GetRecords("Updates", -1, out count, 0, null, ref parameters, ref owner);
            // A Count of -1 returns every stored packet, so the single delta comes back as a
            // one-element array.
            Assert.Equal(new object[] { new object[] { 1001, "Ana" } }, records);
            Assert.Equal(1, count);
            // The test expects the ref parameters to come back as an empty string and the ref
            // owner to come back unchanged.
            Assert.Equal("", parameters);
            Assert.Equal(new object[] { "lote", 1 }, owner);
            // The server stores the delta but answers after the timeout: it is not applied again.
            AppServerService.ReplyLate = true;
            Assert.Throws<COMException>(() => appServer.AS_ApplyUpdates("Updates", "fila", 0, out count, ref owner));
            // The late delta was stored before the server slept, so there are 2 packets. A third
            // would mean the client had sent it again.
            Assert.Equal(2, ((object[])appServer.AS_GetRecords("Updates", -1, out count, 0, null, ref parameters, ref owner)).Length);
        }

        [Fact]
        public void ProviderNamesExecuteParamsRowAndDataRequests()
        {
            Login("ana");
            object parameters = new object[] { "cod_empl", 1001 };
            // AS_Execute adds the provider if needed and stores parameters as its Params.
            appServer.AS_Execute("Execute", "UPDATE t", ref parameters, ref ownerData);
            Assert.Contains("Execute", ((string)appServer.AS_GetProviderNames()).Split(','));
            Assert.Equal(parameters, appServer.AS_GetParams("Execute", ref ownerData));
            Assert.Equal(new object[] { 1001 }, appServer.AS_RowRequest("Execute", new object[] { 1001 }, 0, ref ownerData));
            Assert.Equal(1, appServer.AS_DataRequest("Execute", DBNull.Value));
        }

        [Fact]
        public void UnknownProviderFaultReachesCallerAsCOMException()
        {
            Login("ana");
            object parameters = DBNull.Value;
            // "Nadie" is never added, so Find throws a FaultException naming it. The test expects
            // its text inside the COMException.
            COMException exp = Assert.Throws<COMException>(() => appServer.AS_GetRecords("Nadie", -1, out count, 0, "", ref parameters, ref ownerData));
            Assert.Contains("Nadie", exp.Message);
        }

        [Fact]
        public void ReconnectReplaysTheLastLogin()
        {
            Login("ana");
            appServer.AS_ApplyUpdates("Reconnect", "fila", 0, out count, ref ownerData);
            // The new host reuses the port, and the static Providers still hold "fila". The old
            // session's user is lost with the old host.
            host.Abort();
            host = AppServerService.Open(port);
            object parameters = DBNull.Value;
            Assert.Equal(new object[] { "fila" }, appServer.AS_GetRecords("Reconnect", -1, out count, 0, "", ref parameters, ref ownerData));
            client.Generic(DBNull.Value, out dataOut);
            // The user is kept per session on the server, so "ana" here shows that the new session
            // was logged in again.
            Assert.Equal("ana", ((object[])dataOut)[0]);
        }

        [Fact]
        public void CallAfterDisposeFailsAsCOMException()
        {
            Login("ana");
            ((IDisposable)gnomi).Dispose();
            // After Dispose, any further call is expected to fail as a COMException.
            Assert.Throws<COMException>(() => client.BuscarFechaServidor());
        }
    }
}
