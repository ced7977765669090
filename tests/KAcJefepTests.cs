/*
 * Exercises KAcJefep end to end against the in-memory test server. Most tests share the
 * ServidorFixture host and log in through ServidorFixture.Ingresar. ReconectaTrasCaidaDelCanal and
 * Fallas open their own hosts on fresh ports so that they can abort them. The server keeps its
 * tables in a static dictionary, so rows written by Escribir last for the whole run, across
 * sessions and hosts; the tests that write rows use distinct table names. The assertions also pin
 * how KAcJefep maps between COM values and the WCF contract: DBNull arguments, null results, and
 * server faults that surface as COMException.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KAcJefepBD;
using KAcJefepWCF;
using Xunit;

namespace KAcJefepBD.Tests
{
    public class KAcJefepTests : IClassFixture<ServidorFixture>
    {
        private readonly ServidorFixture servidor;

        public KAcJefepTests(ServidorFixture servidor)
        {
            this.servidor = servidor;
        }

        /// <summary>
        /// Joins rows with "\n", the packet format the server splits back into rows. It splits on
        /// "\r\n" or "\n" and drops empty lines, so Paquete("1;Ana", "2;Luis") becomes two rows.
        /// </summary>
        private static byte[] Paquete(params string[] filas)
        {
            return Encoding.UTF8.GetBytes(string.Join("\n", filas));
        }

        private static void Escribir(KAcJefep k, string tabla, params string[] filas)
        {
            int errores;
            object owner = null;
            // The server returns null, but the client is expected to hand DBNull.Value back to its
            // COM caller.
            Assert.Equal(DBNull.Value, k.AS_ApplyUpdates(tabla, Paquete(filas), 0, out errores, ref owner));
            Assert.Equal(0, errores);
        }

        [Fact]
        public void ConectaEIngresa()
        {
            KAcJefep k = ServidorFixture.Conectar(servidor.Puerto);
            object o;
            string error;
            Assert.Equal(0, k.ProgramLogin(new object[] { "usuario", "clave" }, out o, out error));
            Assert.Equal(new object[] { "usuario" }, (object[])o);
            // An empty key fails before any user is stored, so the call returns 1 rather than
            // throwing.
            Assert.Equal(1, k.ProgramLogin(new object[] { "usuario", "" }, out o, out error));
            Assert.Equal("Usuario o clave no validos", error);
        }

        [Fact]
        public void FechaDelServidor()
        {
            KAcJefep k = ServidorFixture.Ingresar(servidor.Puerto);
            // The server answers DateTime.Now on the same machine, so a one-minute window on
            // either side absorbs the call time.
            Assert.InRange(k.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void EmpresaYLlamadaGenerica()
        {
            KAcJefep k = ServidorFixture.Ingresar(servidor.Puerto);
            k.AsignaEmpresa(new object[] { "01" });
            object o;
            // The server puts the session user and company in front of the input and returns the
            // input's length. For example, {"a", 2} gives 2 and {"usuario", "01", "a", 2}.
            Assert.Equal(2, k.Generic(new object[] { "a", 2 }, out o));
            Assert.Equal(new object[] { "usuario", "01", "a", 2 }, (object[])o);
            // Passing DBNull.Value must reach the server as a one-element array holding "", which
            // gives length 1 and "" after user and company.
            Assert.Equal(1, k.Generic(DBNull.Value, out o));
            Assert.Equal(new object[] { "usuario", "01", "" }, (object[])o);
        }

        [Fact]
        public void EjecutaSQL()
        {
            KAcJefep k = ServidorFixture.Ingresar(servidor.Puerto);
            Escribir(k, "CARGOS", "1;Jefe", "2;Auxiliar");
            object o;
            string error;
            // The server matches only the prefix "SELECT * FROM " and ignores case, so lower-case
            // text still reads the table named after it. Any other statement returns 1 with the
            // statement quoted in the error.
            Assert.Equal(0, k.EjecutarSQL(new object[] { "select * from CARGOS" }, out o, out error));
            Assert.Equal(new object[] { "1;Jefe", "2;Auxiliar" }, (object[])o);
            Assert.Equal(1, k.EjecutarSQL(new object[] { "DELETE FROM CARGOS" }, out o, out error));
            Assert.Equal("Sentencia no soportada: DELETE FROM CARGOS", error);
        }

        [Fact]
        public void EscribeYLeeProveedor()
        {
            KAcJefep k = ServidorFixture.Ingresar(servidor.Puerto);
            Escribir(k, "EMPLEADOS", "1;Ana", "2;Luis");
            Assert.Contains("EMPLEADOS", ((string)k.AS_GetProviderNames()).Split(','));
            object owner = null;
            Assert.Equal(2, k.AS_GetParams("EMPLEADOS", ref owner));

            int recs;
            object parametros = DBNull.Value;
            // A Count of -1 skips the Take on the server, so every row comes back; a Count of 1
            // further down keeps only the first row. Each time, the Params value sent in is
            // expected back as "".
            object paquete = k.AS_GetRecords("EMPLEADOS", -1, out recs, 0, null, ref parametros, ref owner);
            Assert.Equal("1;Ana\n2;Luis", Encoding.UTF8.GetString((byte[])paquete));
            Assert.Equal(2, recs);
            Assert.Equal("", parametros);
            parametros = "filtro";
            paquete = k.AS_GetRecords("EMPLEADOS", 1, out recs, 0, null, ref parametros, ref owner);
            Assert.Equal("1;Ana", Encoding.UTF8.GetString((byte[])paquete));
            Assert.Equal(1, recs);
            Assert.Equal("", parametros);

            // The server stores the table's row count (2) in Params and then empties the table, so
            // AS_GetParams, which counts rows, then reports 0.
            k.AS_Execute("EMPLEADOS", "", ref parametros, ref owner);
            Assert.Equal(2, parametros);
            Assert.Equal(0, k.AS_GetParams("EMPLEADOS", ref owner));
        }

        [Fact]
        public void PedidosDeFilaYDeDatos()
        {
            KAcJefep k = ServidorFixture.Ingresar(servidor.Puerto);
            object owner = null;
            Assert.Equal("fila", k.AS_RowRequest("EMPLEADOS", "fila", 0, ref owner));
            Assert.Equal("dato", k.AS_DataRequest("EMPLEADOS", new object[] { "dato", 1 }));
            // A DBNull argument reaches the server as {""}, whose first element is returned.
            Assert.Equal("", k.AS_DataRequest("EMPLEADOS", DBNull.Value));
        }

        [Fact]
        public void Programas()
        {
            KAcJefep k = ServidorFixture.Ingresar(servidor.Puerto);
            object o;
            // The server appends ".exe" plus a space and the parameters to each program code; with
            // empty parameters it appends only ".exe".
            k.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "-x", "A", "usuario", out o);
            Assert.Equal(new object[] { "NOM001.exe -x", "NOM002.exe -x" }, (object[])o);
            Assert.Equal(3, k.GenerarRMT(new object[] { 1, 2, 3 }));
            k.ActualizarSalidas("NOM001");
        }

        [Fact]
        public void ReconectaTrasCaidaDelCanal()
        {
            int puerto = ServidorFixture.PuertoLibre();
            ServiceHost host = Servidor.Abrir(puerto);
            KAcJefep k = ServidorFixture.Ingresar(puerto);
            object o;
            string error;
            Escribir(k, "TURNOS", "1;Noche");

            // Aborting the host ends the session, and the new host's session has no user, so the
            // server rejects every call except ProgramLogin. The read can pass only if the client
            // reopens its channel and logs in again. The row "1;Noche" survives because the tables
            // are static.
            host.Abort();
            host = Servidor.Abrir(puerto);
            int recs;
            object parametros = DBNull.Value, owner = null;
            object paquete = k.AS_GetRecords("TURNOS", -1, out recs, 0, null, ref parametros, ref owner);
            Assert.Equal("1;Noche", Encoding.UTF8.GetString((byte[])paquete));

            host.Abort();
            host = Servidor.Abrir(puerto);
            Assert.Equal(0, k.EjecutarSQL(new object[] { "SELECT * FROM TURNOS" }, out o, out error));
            Assert.Equal(new object[] { "1;Noche" }, (object[])o);
            host.Abort();
        }

        [Fact]
        public void Fallas()
        {
            object o;
            // Calling without logging in makes the server raise a fault with "Sesion no iniciada",
            // and the client is expected to rethrow it as a COMException that keeps that text.
            COMException ex = Assert.Throws<COMException>(() => ServidorFixture.Conectar(servidor.Puerto).Generic(new object[] { "a" }, out o));
            Assert.Contains("Sesion no iniciada", ex.Message);

            int puerto = ServidorFixture.PuertoLibre();
            ServiceHost host = Servidor.Abrir(puerto);
            KAcJefep k = ServidorFixture.Ingresar(puerto);
            host.Abort();
            ex = Assert.Throws<COMException>(() => k.Generic(new object[] { "a" }, out o));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
            host = Servidor.Abrir(puerto);
            k = ServidorFixture.Ingresar(puerto);
            host.Abort();
            string error;
            // With the host down, the test expects ProgramLogin to report failure through its
            // return value of 1, not to throw.
            Assert.Equal(1, k.ProgramLogin(new object[] { "usuario", "clave" }, out o, out error));

            k = ServidorFixture.Ingresar(servidor.Puerto);
            k.Dispose();
            // After Dispose, any call is expected to fail with a COMException.
            Assert.Throws<COMException>(() => k.Generic(new object[] { "a" }, out o));
        }
    }
}
