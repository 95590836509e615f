// Stand-in: the application server's service, which answers every call from its input and an
// in-memory SQLite database, since the real application server can't be had.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceModel;
using KGnRlogaBD.ServiceReference;
using Mono.Data.Sqlite;

namespace KGnRlogaServer
{
    // Mono hands a FaultException's text to the client only when exception details are included.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServicioKGnRloga : IKGnRlogaWCF
    {
        /// <summary>
        /// Una sola base en memoria para todo el proceso.
        /// </summary>
        static readonly SqliteConnection conexion = CrearBase();
        string usuario;
        object empresa;

        static SqliteConnection CrearBase()
        {
            SqliteConnection c = new SqliteConnection("Data Source=:memory:");
            c.Open();
            new SqliteCommand("CREATE TABLE ugenprog(codigo TEXT PRIMARY KEY, ruta TEXT, salidas INTEGER NOT NULL DEFAULT 0);" +
                "CREATE TABLE rmt(id INTEGER PRIMARY KEY, titulo TEXT, reporte TEXT, desde TEXT, hasta TEXT, tipo TEXT, clave TEXT, empresa TEXT)", c).ExecuteNonQuery();
            return c;
        }

        /// <summary>
        /// Corre la sentencia con los valores como parámetros. Devuelve sus filas (a lo sumo maximo; -1: todas),
        /// o null cuando no es una consulta; cambiadas: las filas que cambió.
        /// </summary>
        static DataTable Correr(string sql, IEnumerable<object> valores, int maximo, out int cambiadas)
        {
            lock (conexion)
                using (SqliteCommand cmd = new SqliteCommand(sql, conexion))
                {
                    foreach (object v in valores) cmd.Parameters.Add(new SqliteParameter { Value = v ?? DBNull.Value });
                    using (SqliteDataReader r = cmd.ExecuteReader())
                    {
                        cambiadas = r.RecordsAffected;
                        if (r.FieldCount == 0) return null;
                        DataTable t = new DataTable("Tabla");
                        t.Load(r);
                        while (maximo >= 0 && t.Rows.Count > maximo) t.Rows.RemoveAt(maximo);
                        return t;
                    }
                }
        }

        static DataTable Consultar(string sql, IEnumerable<object> valores)
        {
            int cambiadas;
            return Correr(sql, valores, -1, out cambiadas);
        }

        static string Xml(DataTable t)
        {
            StringWriter w = new StringWriter();
            t.WriteXml(w, XmlWriteMode.WriteSchema);
            return w.ToString();
        }

        static string Unir(DataTable t)
        {
            return string.Join(",", t.Rows.Cast<DataRow>().Select(f => f["name"]));
        }

        /// <summary>
        /// Los valores de la fila, con null por DBNull: WCF no lleva DBNull en un object.
        /// </summary>
        static IEnumerable<object> Valores(DataRow fila)
        {
            return fila.ItemArray.Select(v => v is DBNull ? null : v);
        }

        /// <summary>
        /// Nombre de tabla o columna entre comillas, para ponerlo en la sentencia.
        /// </summary>
        static string Nombre(string nombre)
        {
            return "\"" + nombre.Replace("\"", "\"\"") + "\"";
        }

        void Autenticado()
        {
            if (usuario == null) throw new FaultException("La sesión no ha iniciado: llame primero a ProgramLogin");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = "";
            if (pDataIN == null || pDataIN.Length < 2 || Convert.ToString(pDataIN[0]) == "" || Convert.ToString(pDataIN[1]) == "")
            {
                pStError = "Usuario y clave son obligatorios";
                return 1;
            }
            usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { usuario };
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Autenticado();
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Autenticado();
            pStError = "";
            try
            {
                int cambiadas;
                DataTable t = Correr((string)pDataIN[0], pDataIN.Skip(1), 1, out cambiadas);
                if (t == null)
                    pDataOUT = new object[] { true, cambiadas };
                else
                    pDataOUT = new object[] { true }.Concat(t.Rows.Cast<DataRow>().SelectMany(Valores)).ToArray();
                return 0;
            }
            catch (SqliteException ex)
            {
                pDataOUT = new object[] { false };
                pStError = ex.Message;
                return 1;
            }
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            string error;
            return EjecutarSQL(pDataIN, out pDataOUT, out error);
        }

        public object AS_GetProviderNames()
        {
            Autenticado();
            return Unir(Consultar("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name", new object[0]));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Autenticado();
            return Unir(Consultar("PRAGMA table_info(" + Nombre(ProviderName) + ")", new object[0]));
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Autenticado();
            int cambiadas;
            DataTable t = string.IsNullOrEmpty(CommandText)
                ? Correr("SELECT * FROM " + Nombre(ProviderName), new object[0], Count, out cambiadas)
                : Correr(CommandText, Params, Count, out cambiadas);
            RecsOut = t.Rows.Count;
            return Xml(t);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Autenticado();
            return Xml(Consultar("SELECT * FROM " + Nombre(ProviderName) + " WHERE rowid = ?", new[] { Row }));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Autenticado();
            string marcas = string.Join(",", Data.Select(d => "?"));
            return Xml(Consultar("SELECT * FROM " + Nombre(ProviderName) + " WHERE rowid IN (" + marcas + ")", Data));
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Autenticado();
            DataTable delta = new DataTable();
            delta.ReadXml(new StringReader((string)Delta));
            IEnumerable<DataColumn> columnas = delta.Columns.Cast<DataColumn>();
            string sql = "INSERT INTO " + Nombre(ProviderName) + " (" + string.Join(",", columnas.Select(c => Nombre(c.ColumnName))) +
                ") VALUES (" + string.Join(",", columnas.Select(c => "?")) + ")";
            List<string> errores = new List<string>();
            foreach (DataRow fila in delta.Rows)
            {
                if (MaxErrors >= 0 && errores.Count > MaxErrors) break;
                try { Consultar(sql, fila.ItemArray); }
                catch (SqliteException ex) { errores.Add(ex.Message); }
            }
            ErrorCount = errores.Count;
            return errores.Count == 0 ? null : string.Join("\n", errores);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Autenticado();
            int cambiadas;
            Correr(CommandText, Params == null ? new object[0] : new[] { Params }, -1, out cambiadas);
            Params = cambiadas;
        }

        public DateTime BuscarFechaServidor()
        {
            Autenticado();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Autenticado();
            int cambiadas;
            Correr("UPDATE ugenprog SET salidas = salidas + 1 WHERE codigo = ?", new object[] { pStCodProg }, -1, out cambiadas);
            if (cambiadas == 0) throw new FaultException("Programa desconocido: " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Autenticado();
            List<object> salida = new List<object>();
            foreach (object codigo in pArrPrograma)
            {
                DataTable t = Consultar("SELECT codigo, ruta, (SELECT COALESCE(MAX(id), 0) FROM rmt WHERE reporte = ugenprog.codigo) FROM ugenprog WHERE codigo = ?", new[] { codigo });
                if (t.Rows.Count == 0) throw new FaultException("Programa desconocido: " + codigo);
                salida.AddRange(Valores(t.Rows[0]));
            }
            pDataOUT = salida.ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Autenticado();
            if (pDataIN.Length < 6) throw new FaultException("GenerarRMT pide titulo, reporte, desde, hasta, tipo y clave");
            DataTable t = Consultar("INSERT INTO rmt(titulo, reporte, desde, hasta, tipo, clave, empresa) VALUES (?, ?, ?, ?, ?, ?, ?); SELECT last_insert_rowid()",
                pDataIN.Take(6).Concat(new[] { empresa }));
            return Convert.ToInt32(t.Rows[0][0]);
        }
    }
}
