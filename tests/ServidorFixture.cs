/*
 * Provides the xUnit class fixture that KAcJefepTests shares. It starts one test server on a free
 * loopback port and aborts the host when the test class is done. Its static helpers are also used
 * alone by the tests that run their own hosts: PuertoLibre picks a port, Conectar points a client
 * at it, and Ingresar also logs that client in.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KAcJefepBD;
using KAcJefepWCF;
using Xunit;

namespace KAcJefepBD.Tests
{
    // Abre el servidor de prueba (stubs/KAcJefepWCF) en un puerto libre de localhost.
    public class ServidorFixture : IDisposable
    {
        /// <summary>
        /// The field initializer runs before the constructor body, so Abrir already has the port.
        /// </summary>
        public readonly int Puerto = PuertoLibre();
        private readonly ServiceHost host;

        public ServidorFixture()
        {
            host = Servidor.Abrir(Puerto);
        }

        public static int PuertoLibre()
        {
            // Port 0 makes the operating system choose an unused port. The listener is stopped
            // right away so that the server can bind that port.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int puerto = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return puerto;
        }

        public static KAcJefep Conectar(int puerto)
        {
            KAcJefep k = new KAcJefep();
            k.Set_Appserver("localhost:" + puerto, "KAcJefepWCF");
            return k;
        }

        public static KAcJefep Ingresar(int puerto)
        {
            KAcJefep k = Conectar(puerto);
            object o;
            string error;
            // The server accepts any non-empty user and key; "usuario" is the user that Generic
            // later echoes back.
            Assert.Equal(0, k.ProgramLogin(new object[] { "usuario", "clave" }, out o, out error));
            return k;
        }

        public void Dispose()
        {
            host.Abort();
        }
    }
}
