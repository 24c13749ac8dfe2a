// Stand-in of the application server, which can't be had here: a plain console host of
// IKGnWMenuWCF over net.tcp on loopback, for the example and the tests. It runs no SQL and no
// provider of its own; it answers from each call's arguments and what earlier calls stored.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using EvdeVel.ServiceReference;
using KactusDiscovery;

namespace EvdeVel.Stubs
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerStandIn : IKGnWMenuWCF
    {
        // Records by provider name, shared by every session.
        private static readonly Dictionary<string, List<object>> Providers = new Dictionary<string, List<object>>();
        private string user;
        private string company = "";
        private string program = "";

        public static ServiceHost Open(string server, string service)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerStandIn));
            KnownTypesBehavior.Apply(host.AddServiceEndpoint(typeof(IKGnWMenuWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://" + server + "/" + service).Contract);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Open(args[0], args[1]);
            Console.WriteLine("Application server stand-in at net.tcp://{0}/{1}", args[0], args[1]);
            Thread.Sleep(Timeout.Infinite);
        }

        private void Called(string operation, bool needsLogin = true)
        {
            Console.WriteLine("{0} {1}", operation, user);
            if (needsLogin && user == null) { throw new FaultException("Sesión sin ingreso: llame primero a ProgramLogin"); }
        }

        private static List<object> Records(string ProviderName)
        {
            List<object> records;
            if (!Providers.TryGetValue(ProviderName, out records)) { Providers[ProviderName] = records = new List<object>(); }
            return records;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Called("ProgramLogin", false);
            pDataOUT = null;
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Usuario requerido";
                return 1;
            }
            user = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Called("BuscarFechaServidor", false);
            return DateTime.Now;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Called("Generic");
            pDataOUT = new object[] { user, company, program }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Called("ActualizarSalidas");
            program = pStCodProg;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Called("AsignaEmpresa");
            company = Convert.ToString(pDataIN[0]);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Called("BuscarPathProgramaArreglo");
            pDataOUT = pArrPrograma.Select(p => (object)string.Format("{0}/{1}/{2}.exe {3}", pStTipUsua, pStCodUsua, p, pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Called("GenerarRMT");
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Called("EjecutarSQL");
            string statement = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { user, statement };
            pStError = statement.Trim() == "" ? "Sentencia SQL vacía" : "";
            return pStError == "" ? 0 : 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Called("AS_ApplyUpdates");
            lock (Providers) { Records(ProviderName).AddRange(Delta as object[] ?? new[] { Delta }); }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Called("AS_GetRecords");
            object[] records;
            lock (Providers) { records = Records(ProviderName).Take(Count < 0 ? int.MaxValue : Count).ToArray(); }
            RecsOut = records.Length;
            OwnerData = new object[] { user, CommandText }.Concat(Params).ToArray();
            return records;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Called("AS_Execute");
            lock (Providers) { Params = Records(ProviderName).Count; }
            OwnerData = CommandText;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Called("AS_GetParams");
            lock (Providers) { return new object[] { ProviderName, Records(ProviderName).Count }; }
        }

        public object AS_GetProviderNames()
        {
            Called("AS_GetProviderNames");
            lock (Providers) { return string.Join(",", Providers.Keys); }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Called("AS_DataRequest");
            lock (Providers) { return Data.Concat(Records(ProviderName)).ToArray(); }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Called("AS_RowRequest");
            lock (Providers) { return Records(ProviderName)[Convert.ToInt32(Row)]; }
        }
    }
}
