/*
 * Runs KGnRloga end to end against the substitute server, hosted over net.tcp on loopback. The
 * constructor opens the host with a PierdeRespuesta inspector, points the gateway at it and logs
 * in; Dispose closes both. The server keeps one static in-memory SQLite database for the whole
 * process, so tables and rows outlive each test and each host restart. Each test therefore uses
 * its own table names, and rows added to ugenprog and rmt stay visible to later tests. Faults,
 * lost replies and lost sessions are expected to reach the caller as COMException.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using KGnRlogaBD;
using KGnRlogaServer;
using Xunit;

/// <summary>
/// Cada prueba abre el servidor sustituto en un puerto libre y usa KGnRloga como un cliente:
/// Set_Appserver, ProgramLogin y la llamada.
/// </summary>
public class GatewayTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test's host gets its own port.
    /// </summary>
    readonly int puerto = PuertoLibre();
    /// <summary>
    /// Not readonly: Reiniciar replaces it with a host opened without the PierdeRespuesta behavior.
    /// </summary>
    ServiceHost host;
    readonly KGnRloga gateway = new KGnRloga();
    /// <summary>
    /// The same object is handed to the host, so a test can arm it to drop the next reply.
    /// </summary>
    readonly PierdeRespuesta respuesta = new PierdeRespuesta();

    public GatewayTests()
    {
        // Field initializers have already run, so puerto and respuesta are set by the time the
        // host opens.
        host = Servidor.Abrir(Direccion, respuesta);
        // The host:port and service name match the path in Direccion.
        gateway.Set_Appserver("127.0.0.1:" + puerto, "KGnRloga");
        object salida;
        string error;
        // In the server, every call other than ProgramLogin goes through Autenticado and faults
        // until the session has a user, so each test starts logged in.
        Assert.Equal(0, gateway.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
    }

    public void Dispose()
    {
        gateway.Dispose();
        host.Close();
    }

    string Direccion { get { return "net.tcp://127.0.0.1:" + puerto + "/KGnRloga"; } }

    static int PuertoLibre()
    {
        // Binding port 0 makes the OS choose a free loopback port, read back from LocalEndpoint;
        // the listener is stopped so the host can bind that port.
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int p = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return p;
    }

    /// <summary>
    /// Sends sql with valores as positional ? parameters and asserts a 0 result. The server caps
    /// the rows at one, so the array is true followed by either the changed-row count or the first
    /// row's values; for example, SELECT COUNT(*) on a one-row table gives {true, 1L}.
    /// </summary>
    object[] Sql(string sql, params object[] valores)
    {
        object salida;
        string error;
        Assert.Equal(0, gateway.EjecutarSQL(new object[] { sql }.Concat(valores).ToArray(), out salida, out error));
        return (object[])salida;
    }

    /// <summary>
    /// Rebuilds a DataTable from the XML with schema that the AS_ read calls return.
    /// </summary>
    static DataTable Filas(object xml)
    {
        DataTable t = new DataTable();
        t.ReadXml(new StringReader((string)xml));
        return t;
    }

    [Fact]
    public void ProgramLogin_acepta_rechaza_y_sin_servidor_devuelve_0()
    {
        object salida;
        string error;
        Assert.Equal(0, gateway.ProgramLogin(new object[] { "luis", "x" }, out salida, out error));
        Assert.Equal(new object[] { "luis" }, salida);
        // An empty key makes the server return 1 with an error text.
        Assert.Equal(1, gateway.ProgramLogin(new object[] { "luis", "" }, out salida, out error));
        Assert.False(string.IsNullOrEmpty(error));
        // With the host closed, the gateway is expected to return 0, set salida to 0 and fill
        // error instead of throwing.
        host.Close();
        Assert.Equal(0, gateway.ProgramLogin(new object[] { "luis", "x" }, out salida, out error));
        Assert.Equal(0, salida);
        Assert.False(string.IsNullOrEmpty(error));
    }

    [Fact]
    public void Lecturas_del_proveedor()
    {
        Sql("CREATE TABLE cliente(id INTEGER PRIMARY KEY, nombre TEXT)");
        Sql("INSERT INTO cliente(id, nombre) VALUES (1, 'a'), (2, 'b'), (3, 'c')");
        Assert.Contains("cliente", ((string)gateway.AS_GetProviderNames()).Split(','));
        object dueno = null;
        Assert.Equal("id,nombre", gateway.AS_GetParams("cliente", ref dueno));

        int enviadas;
        object parametros = "a";
        // Names greater than 'a' are 'b' and 'c'; Count 1 caps the result at one row, so enviadas
        // is 1 and only 'b' comes back.
        DataTable t = Filas(gateway.AS_GetRecords("cliente", 1, out enviadas, 0, "SELECT nombre FROM cliente WHERE nombre > ?", ref parametros, ref dueno));
        Assert.Equal(1, enviadas);
        Assert.Equal("b", t.Rows[0]["nombre"]);
        // The test expects Params to come back from the gateway as an empty string.
        Assert.Equal("", parametros);
        parametros = DBNull.Value;
        // Count -1 means no cap in the server, and the test expects all three rows.
        gateway.AS_GetRecords("cliente", -1, out enviadas, 0, "SELECT nombre FROM cliente WHERE nombre > ?", ref parametros, ref dueno);
        Assert.Equal(3, enviadas);

        // Row 2 is matched against rowid, which the INTEGER PRIMARY KEY id aliases, so it finds
        // 'b'.
        Assert.Equal("b", Filas(gateway.AS_RowRequest("cliente", 2, 0, ref dueno)).Rows[0]["nombre"]);
        Assert.Equal(2, Filas(gateway.AS_DataRequest("cliente", new object[] { 1, 3 })).Rows.Count);
        // DBNull as Data is expected to give an empty table rather than an error.
        Assert.Equal(0, Filas(gateway.AS_DataRequest("cliente", DBNull.Value)).Rows.Count);
    }

    [Fact]
    public void Escrituras_del_proveedor()
    {
        Sql("CREATE TABLE pedido(id INTEGER PRIMARY KEY, valor INTEGER)");
        DataTable delta = new DataTable("pedido");
        delta.Columns.Add("id", typeof(long));
        delta.Columns.Add("valor", typeof(long));
        delta.Rows.Add(1L, 10L);
        StringWriter xml = new StringWriter();
        // WriteSchema keeps the column names and types, so the server's ReadXml can rebuild the
        // delta.
        delta.WriteXml(xml, XmlWriteMode.WriteSchema);
        int errores;
        object dueno = null;
        // With no errors the server returns null, which the test expects to arrive from the
        // gateway as DBNull.
        Assert.Equal(DBNull.Value, gateway.AS_ApplyUpdates("pedido", xml.ToString(), -1, out errores, ref dueno));
        Assert.Equal(0, errores);
        // Inserting id 1 again breaks the primary key, so the error text comes back and ErrorCount
        // is 1.
        Assert.IsType<string>(gateway.AS_ApplyUpdates("pedido", xml.ToString(), -1, out errores, ref dueno));
        Assert.Equal(1, errores);

        // linea has no key, so a resent insert would add a second row.
        Sql("CREATE TABLE linea(id, valor)");
        respuesta.Armada = true;
        // The reply is dropped after the server has inserted the row; the count of 1 below shows
        // that the gateway did not send the insert again.
        Assert.Throws<COMException>(() => gateway.AS_ApplyUpdates("linea", xml.ToString(), -1, out errores, ref dueno));
        Assert.Equal(new object[] { true, 1L }, Sql("SELECT COUNT(*) FROM linea"));

        // The 25 is bound as the only parameter, and Params comes back as the changed-row count:
        // the single pedido row, so 1.
        object parametros = 25;
        gateway.AS_Execute("pedido", "UPDATE pedido SET valor = ?", ref parametros, ref dueno);
        Assert.Equal(1, parametros);
        Assert.Equal(new object[] { true, 25L }, Sql("SELECT valor FROM pedido WHERE id = 1"));
    }

    [Fact]
    public void Generic_y_EjecutarSQL_con_error()
    {
        object salida;
        // Generic forwards to EjecutarSQL: 41 binds to ?, giving {true, 42L}, because SQLite
        // integers arrive as long.
        Assert.Equal(0, gateway.Generic(new object[] { "SELECT ? + 1", 41 }, out salida));
        Assert.Equal(new object[] { true, 42L }, salida);
        string error;
        // A SqliteException becomes result 1, salida {false} and its message in error.
        Assert.Equal(1, gateway.EjecutarSQL(new object[] { "SELECT * FROM no_existe" }, out salida, out error));
        Assert.Equal(new object[] { false }, salida);
        Assert.Contains("no_existe", error);
        Sql("CREATE TABLE visita(x)");
        respuesta.Armada = true;
        // The reply is lost after the insert ran; COMException is expected, and a count of 1 shows
        // there was no resend.
        Assert.Throws<COMException>(() => gateway.EjecutarSQL(new object[] { "INSERT INTO visita VALUES (1)" }, out salida, out error));
        Assert.Equal(new object[] { true, 1L }, Sql("SELECT COUNT(*) FROM visita"));
    }

    [Fact]
    public void BuscarFechaServidor_da_el_reloj_del_servidor()
    {
        // Server and test share one machine and clock, so a one-minute window either way is
        // enough.
        Assert.InRange(gateway.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void GenerarRMT_guarda_la_empresa_asignada()
    {
        // The session's empresa is stored as the seventh value of the rmt row, after the six given
        // to GenerarRMT.
        gateway.AsignaEmpresa(new object[] { "E7" });
        int id = gateway.GenerarRMT(new object[] { "Nomina", "REP9", "2026-01-01", "2026-01-31", "PDF", "k" });
        // Sql returns true and then the first row: empresa, then titulo.
        Assert.Equal(new object[] { true, "E7", "Nomina" }, Sql("SELECT empresa, titulo FROM rmt WHERE id = ?", id));
    }

    [Fact]
    public void ActualizarSalidas_y_BuscarPathProgramaArreglo()
    {
        // ugenprog is created by the server with salidas defaulting to 0.
        Sql("INSERT INTO ugenprog(codigo, ruta) VALUES ('P1', '/rep/p1'), ('P2', '/rep/p2')");
        // Adds 1 to P1's salidas, so it reads back as 1.
        gateway.ActualizarSalidas("P1");
        Assert.Equal(new object[] { true, 1L }, Sql("SELECT salidas FROM ugenprog WHERE codigo = 'P1'"));
        int id = gateway.GenerarRMT(new object[] { "t", "P2", "d", "h", "x", "k" });
        object salida;
        gateway.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "", "A", "ana", out salida);
        // For each code the server appends codigo, ruta and the highest rmt id whose reporte is
        // that code, or 0: P1 has none, and P2 has the id just generated.
        Assert.Equal(new object[] { "P1", "/rep/p1", 0L, "P2", "/rep/p2", (long)id }, salida);
        // A plain string instead of an array is expected to fail as COMException.
        Assert.Throws<COMException>(() => gateway.BuscarPathProgramaArreglo("P1", "", "A", "ana", out salida));
    }

    [Fact]
    public void Tras_perder_la_sesion_repite_solo_las_lecturas()
    {
        object dueno = null, parametros = DBNull.Value, salida;
        int enviadas;
        Sql("CREATE TABLE sesion(x)");
        Sql("INSERT INTO sesion VALUES (5)");
        // The restart drops the gateway's session; the static database still holds table sesion
        // and its row.
        Reiniciar();
        // A read is expected to be repeated on a new session and to succeed, finding the one row.
        gateway.AS_GetRecords("sesion", -1, out enviadas, 0, "", ref parametros, ref dueno);
        Assert.Equal(1, enviadas);
        Reiniciar();
        // Generic and AS_Execute can write, so after a lost session they are expected to fail
        // rather than be repeated, even for a plain SELECT.
        Assert.Throws<COMException>(() => gateway.Generic(new object[] { "SELECT 7" }, out salida));
        Reiniciar();
        Assert.Throws<COMException>(() => gateway.AS_Execute("rmt", "SELECT 7", ref parametros, ref dueno));
    }

    /// <summary>
    /// Cuando está armada, corta el canal después de que el servidor hizo el trabajo y antes de que
    /// salga la respuesta.
    /// </summary>
    class PierdeRespuesta : IEndpointBehavior, IDispatchMessageInspector
    {
        /// <summary>
        /// Set by a test; BeforeSendReply clears it, so only the next reply is lost.
        /// </summary>
        public bool Armada;

        /// <summary>
        /// No correlation state is needed, so null is passed to BeforeSendReply.
        /// </summary>
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext) { return null; }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            // By this point the operation has already run, so aborting the channel makes the
            // client fail on work the server has done.
            if (Armada) { Armada = false; OperationContext.Current.Channel.Abort(); }
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            // Registering itself as a message inspector is what makes BeforeSendReply run for each
            // reply on this endpoint.
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(this);
        }

        /// <summary>
        /// The other IEndpointBehavior members have nothing to do.
        /// </summary>
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { }
        public void Validate(ServiceEndpoint endpoint) { }
    }

    /// <summary>
    /// Closing the host ends the gateway's session; the new host has no PierdeRespuesta, and the
    /// test's Dispose later closes it.
    /// </summary>
    void Reiniciar()
    {
        host.Close();
        host = Servidor.Abrir(Direccion);
    }

    [Fact]
    public void Un_fallo_del_servicio_llega_como_COMException_con_su_texto()
    {
        // This gateway never logs in, so Autenticado faults with a text naming ProgramLogin, and
        // that text must reach the COMException.
        KGnRloga sinLogin = new KGnRloga();
        sinLogin.Set_Appserver("127.0.0.1:" + puerto, "KGnRloga");
        COMException ex = Assert.Throws<COMException>(() => sinLogin.BuscarFechaServidor());
        Assert.Contains("ProgramLogin", ex.Message);
        sinLogin.Dispose();
    }

    [Fact]
    public void Dispose_cierra_el_canal()
    {
        // After Dispose, calls are expected to fail as COMException whose message begins with the
        // full name of ObjectDisposedException.
        gateway.Dispose();
        COMException ex = Assert.Throws<COMException>(() => gateway.BuscarFechaServidor());
        Assert.StartsWith(typeof(ObjectDisposedException).FullName, ex.Message);
    }
}
