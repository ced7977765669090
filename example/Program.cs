// Plays the part of the Delphi COM client: Ejemplo.exe servidor:puerto servicio usuario clave
using System;
using System.Runtime.InteropServices;
using System.Text;
using KAcJefepBD;

namespace Ejemplo
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The client does not connect until Set_Appserver gets a "server:port" string and the
            // service name.
            KAcJefep k = new KAcJefep();
            try
            {
                k.Set_Appserver(args[0], args[1]);
                object pDataOUT;
                string pStError;
                int r = k.ProgramLogin(new object[] { args[2], args[3] }, out pDataOUT, out pStError);
                Console.WriteLine("ProgramLogin: " + r + " " + pStError);
                // ProgramLogin reports a failed login by returning 1, so the example stops with
                // exit code 1 before any session call.
                if (r == 1)
                    return 1;

                k.AsignaEmpresa(new object[] { "01" });
                int errores;
                object owner = null;
                // The update packet is UTF-8 text with one row per line, here two rows.
                k.AS_ApplyUpdates("EMPLEADOS", Encoding.UTF8.GetBytes("1;Ana\n2;Luis"), 0, out errores, ref owner);

                int recs;
                object parametros = DBNull.Value;
                // A Count of -1 asks for every row; the rows come back as UTF-8 bytes joined by
                // "\n".
                object paquete = k.AS_GetRecords("EMPLEADOS", -1, out recs, 0, null, ref parametros, ref owner);
                Console.WriteLine("AS_GetRecords (" + recs + "):\n" + Encoding.UTF8.GetString((byte[])paquete));

                k.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS" }, out pDataOUT, out pStError);
                Console.WriteLine("EjecutarSQL: " + string.Join(", ", (object[])pDataOUT) + pStError);

                Console.WriteLine("BuscarFechaServidor: " + k.BuscarFechaServidor());
                k.Dispose();
                return 0;
            }
            catch (COMException ex)
            {
                // KAcJefep reports both server faults and channel failures as COMException.
                Console.WriteLine(ex.Message);
                return 1;
            }
        }
    }
}
