// Stand-in for the Kactus application server: NOT the Kactus server. It serves the contract
// ServiceReference.IKAcJefepWCF over net.tcp with plain in-memory behaviour, so that KAcJefepBD
// can be run and tested here. Tables (a packet is UTF-8 text, one row a line) are shared by all
// sessions; the user and the company belong to the session.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KAcJefepBD.ServiceReference;

namespace KAcJefepWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servidor : IKAcJefepWCF
    {
        private static readonly Dictionary<string, List<string>> Tablas = new Dictionary<string, List<string>>();

        private string g_Usuario;
        private string g_Empresa = "";

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(Servidor), new Uri("net.tcp://localhost:" + puerto + "/"));
            host.AddServiceEndpoint(typeof(IKAcJefepWCF), new NetTcpBinding(SecurityMode.None), "KAcJefepWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8523;
            Abrir(puerto);
            Console.WriteLine("Escuchando en net.tcp://localhost:" + puerto + "/KAcJefepWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        private void Llamada(string nombre)
        {
            Console.WriteLine(nombre);
            if (g_Usuario == null)
                throw new FaultException("Sesion no iniciada");
        }

        private static object[] Filas(string nombre)
        {
            lock (Tablas)
            {
                List<string> filas;
                return Tablas.TryGetValue(nombre, out filas) ? filas.ToArray<object>() : new object[0];
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin");
            string usuario = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            string clave = pDataIN != null && pDataIN.Length > 1 ? Convert.ToString(pDataIN[1]) : "";
            if (usuario == "" || clave == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave no validos";
                return 1;
            }
            g_Usuario = usuario;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Llamada("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Llamada("AsignaEmpresa");
            g_Empresa = Convert.ToString(pDataIN[0]);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Llamada("Generic");
            pDataOUT = new object[] { g_Usuario, g_Empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("EjecutarSQL");
            string sentencia = Convert.ToString(pDataIN[0]);
            const string prefijo = "SELECT * FROM ";
            if (sentencia.StartsWith(prefijo, StringComparison.OrdinalIgnoreCase) && sentencia.Length > prefijo.Length)
            {
                pDataOUT = Filas(sentencia.Substring(prefijo.Length).Trim());
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Sentencia no soportada: " + sentencia;
            return 1;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Llamada("ActualizarSalidas");
            Console.WriteLine("Salida del programa " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Llamada("BuscarPathProgramaArreglo");
            string sufijo = string.IsNullOrEmpty(pStParams) ? ".exe" : ".exe " + pStParams;
            pDataOUT = pArrPrograma.Select(p => (object)(p + sufijo)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Llamada("GenerarRMT");
            return pDataIN.Length;
        }

        public object AS_GetProviderNames()
        {
            Llamada("AS_GetProviderNames");
            lock (Tablas)
                return string.Join(",", Tablas.Keys);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Llamada("AS_ApplyUpdates");
            string[] nuevas = Encoding.UTF8.GetString((byte[])Delta).Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            lock (Tablas)
            {
                if (!Tablas.ContainsKey(ProviderName))
                    Tablas[ProviderName] = new List<string>();
                Tablas[ProviderName].AddRange(nuevas);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Llamada("AS_GetRecords");
            object[] salida = Filas(ProviderName);
            if (Count >= 0)
                salida = salida.Take(Count).ToArray();
            RecsOut = salida.Length;
            return Encoding.UTF8.GetBytes(string.Join("\n", salida));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Llamada("AS_GetParams");
            return Filas(ProviderName).Length;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Llamada("AS_RowRequest");
            return Row;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Llamada("AS_DataRequest");
            return Data[0];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Llamada("AS_Execute");
            lock (Tablas)
            {
                List<string> filas;
                Params = Tablas.TryGetValue(ProviderName, out filas) ? filas.Count : 0;
                if (filas != null)
                    filas.Clear();
            }
        }
    }
}
