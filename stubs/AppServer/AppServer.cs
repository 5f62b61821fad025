// Stand-in for the application server that KNmGnomi reaches through IKNmGnomiWCF, which can't be
// had here. It answers each call from what it was sent, runs no SQL and keeps its providers in
// memory. Started as `mono AppServer.exe PORT`; runs until its standard input ends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KNmGnomiBD.ServiceReference;

namespace AppServer
{
    // Mono sends a thrown FaultException's text only with exception details on.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IKNmGnomiWCF
    {
        private class Provider
        {
            public List<object> Packets = new List<object>();
            public object Params;
        }

        private static readonly Dictionary<string, Provider> Providers = new Dictionary<string, Provider>();
        /// <summary>
        /// The exits that ActualizarSalidas recorded, as "user code".
        /// </summary>
        public static readonly List<string> Exits = new List<string>();
        /// <summary>
        /// When set, the next EjecutarSQL or AS_ApplyUpdates does its work and then answers only
        /// after the client's one-minute timeout.
        /// </summary>
        public static bool ReplyLate;

        private object user;
        private object company;

        public static int Main(string[] args)
        {
            using (ServiceHost host = Open(int.Parse(args[0])))
            {
                Console.WriteLine("AppServer listening on " + host.Description.Endpoints[0].Address);
                Console.In.ReadToEnd();
            }
            return 0;
        }

        /// <summary>
        /// Hosts the service at net.tcp://localhost:port/IKNmGnomiWCF, as ServiceWrapper reaches it.
        /// </summary>
        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            KnownTypesSerializerBehavior.ApplyTo(host.AddServiceEndpoint(typeof(IKNmGnomiWCF),
                new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/IKNmGnomiWCF").Contract);
            host.Open();
            return host;
        }

        private static void AnswerLate()
        {
            if (ReplyLate)
            {
                ReplyLate = false;
                Thread.Sleep(TimeSpan.FromSeconds(70));
            }
        }

        private static Provider Find(string name)
        {
            Provider provider;
            if (!Providers.TryGetValue(name, out provider))
            {
                throw new FaultException("Proveedor desconocido: " + name);
            }
            return provider;
        }

        private static Provider FindOrAdd(string name)
        {
            if (!Providers.ContainsKey(name))
            {
                Providers[name] = new Provider();
            }
            return Providers[name];
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pDataOUT = null;
                pStError = "Falta el usuario";
                return 1;
            }
            user = pDataIN[0];
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            company = pDataIN[0];
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = new object[] { user, company }.Concat(pDataIN).ToArray();
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pDataOUT = null;
                pStError = "Sentencia vacía";
                return 1;
            }
            pDataOUT = new object[] { company }.Concat(pDataIN).ToArray();
            pStError = "";
            AnswerLate();
            return 0;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(program => (object)(program + "/" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            string exit = user + " " + pStCodProg;
            lock (Exits)
            {
                Exits.Add(exit);
            }
            Console.WriteLine("ActualizarSalidas: " + exit);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (Providers)
            {
                FindOrAdd(ProviderName).Packets.Add(Delta);
            }
            AnswerLate();
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            lock (Providers)
            {
                List<object> packets = Find(ProviderName).Packets;
                object[] records = (Count >= 0 ? packets.Take(Count) : packets).ToArray();
                RecsOut = records.Length;
                return records;
            }
        }

        public object AS_GetProviderNames()
        {
            lock (Providers)
            {
                return string.Join(",", Providers.Keys);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            lock (Providers)
            {
                FindOrAdd(ProviderName).Params = Params;
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (Providers)
            {
                return Find(ProviderName).Params;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Row;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Data.Length;
        }
    }
}
