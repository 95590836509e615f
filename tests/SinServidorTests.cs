/*
 * Checks that a KGnRloga call before Set_Appserver throws COMException, while Dispose afterwards
 * does not throw.
 */
using System.Runtime.InteropServices;
using KGnRlogaBD;
using Xunit;

public class SinServidorTests
{
    [Fact]
    public void Antes_de_Set_Appserver_una_llamada_falla_y_Dispose_no()
    {
        KGnRloga gateway = new KGnRloga();
        Assert.Throws<COMException>(() => gateway.BuscarFechaServidor());
        gateway.Dispose();
    }
}
