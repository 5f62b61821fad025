// Does a COM client's part: creates KNmGnomi and calls each job once through IKNmGnomi and
// Midas.IAppServer. Started as `mono Example.exe HOST PORT USER PASSWORD COMPANY`.
using System;
using System.Linq;
using KNmGnomiBD;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// Reads host and port from args[0] and args[1], user and password from args[2] and
        /// args[3], and company from args[4]. With fewer arguments, the first missing index throws
        /// IndexOutOfRangeException. Returns 1 only when ProgramLogin fails; otherwise it returns
        /// 0.
        /// </summary>
        public static int Main(string[] args)
        {
            KNmGnomi gnomi = new KNmGnomi();
            // client and appServer are the same gnomi object. The AS_ calls therefore run on the
            // object that Set_Appserver and ProgramLogin were called on.
            IKNmGnomi client = gnomi;
            Midas.IAppServer appServer = gnomi;
            // ownerData goes by ref into each AS_ call, so whatever one call leaves in it is what
            // the next call sends.
            object dataOut, ownerData = "example";
            string error;
            int count;

            client.Set_Appserver(args[0], args[1]);
            // A result of 1 is taken as failure, with its text in error; any other value goes on.
            if (client.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error) == 1)
            {
                Console.WriteLine("ProgramLogin: " + error);
                return 1;
            }
            Print("ProgramLogin", dataOut);
            client.AsignaEmpresa(new object[] { args[4] });
            Print("AsignaEmpresa", args[4]);
            Print("BuscarFechaServidor", client.BuscarFechaServidor());
            Print("Generic", client.Generic(new object[] { "saldo", 2026 }, out dataOut), dataOut);
            Print("EjecutarSQL", client.EjecutarSQL(new object[] { "SELECT nom_empl FROM empleados WHERE cod_empl = ?", 1001 }, out dataOut, out error), dataOut, error);
            // The parameter string is the company prefixed with -e, so company 01 gives -e01.
            client.BuscarPathProgramaArreglo(new object[] { "NmNomina", "NmLiquid" }, "-e" + args[4], "A", args[2], out dataOut);
            Print("BuscarPathProgramaArreglo", dataOut);
            Print("GenerarRMT", client.GenerarRMT(new object[] { "rmt1", "rmt2", "rmt3" }));
            Print("AS_ApplyUpdates", appServer.AS_ApplyUpdates("Empleados", new object[] { 1001, "Ana" }, 0, out count, ref ownerData), count);
            // parameters goes by ref and starts as DBNull.Value. It is set afresh before
            // AS_Execute uses it again.
            object parameters = DBNull.Value;
            Print("AS_GetRecords", appServer.AS_GetRecords("Empleados", -1, out count, 0, "", ref parameters, ref ownerData), count);
            Print("AS_GetProviderNames", appServer.AS_GetProviderNames());
            parameters = new object[] { "cod_empl", 1001 };
            appServer.AS_Execute("Empleados", "UPDATE empleados SET nom_empl = 'Ana'", ref parameters, ref ownerData);
            // Prints parameters as AS_Execute left it through its ref argument.
            Print("AS_Execute", parameters);
            Print("AS_GetParams", appServer.AS_GetParams("Empleados", ref ownerData));
            Print("AS_RowRequest", appServer.AS_RowRequest("Empleados", new object[] { 1001 }, 0, ref ownerData));
            Print("AS_DataRequest", appServer.AS_DataRequest("Empleados", DBNull.Value));
            client.ActualizarSalidas("NmNomina");
            Print("ActualizarSalidas", "NmNomina");
            ((IDisposable)gnomi).Dispose();
            Print("Dispose", "done");
            return 0;
        }

        /// <summary>
        /// Writes the job name and each result, rendered by Show and separated by spaces. A single
        /// object argument such as dataOut is one result, so an array held in it prints inside
        /// braces.
        /// </summary>
        private static void Print(string job, params object[] results)
        {
            Console.WriteLine(job + ": " + string.Join(" ", results.Select(Show)));
        }

        private static string Show(object value)
        {
            object[] array = value as object[];
            // Nested object arrays are rendered recursively in braces, so new object[] { 1001,
            // "Ana" } gives {1001, Ana}. Any other value goes through Convert.ToString, which
            // gives an empty string for null.
            return array == null ? Convert.ToString(value) : "{" + string.Join(", ", array.Select(Show)) + "}";
        }
    }
}
