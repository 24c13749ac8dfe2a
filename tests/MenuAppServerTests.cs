using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using EvdeVel;
using EvdeVel.Stubs;
using Xunit;

// Drives MenuAppServer as its COM client does, against the application server stand-in of stubs/
// hosted here on loopback, so that a test can close the host and open it again.
public class MenuAppServerTests : IDisposable
{
    /// <summary>
    /// One fixed port for every test works because xUnit runs the tests of one class one after
    /// another, and each host is closed in Dispose before the next opens.
    /// </summary>
    private const string Server = "127.0.0.1:18808";
    private const string Service = "KGnWMenuWCF";
    private const string LogInAgain = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
    /// <summary>
    /// Not readonly because LoseConnection replaces it with a freshly opened host.
    /// </summary>
    private ServiceHost host = AppServerStandIn.Open(Server, Service);
    private readonly MenuAppServer menu = new MenuAppServer();

    public void Dispose()
    {
        host.Close();
    }

    /// <summary>
    /// Set_Appserver is called on every login, so a test can log in again on the same menu after
    /// LoseConnection.
    /// </summary>
    private int Login(string user, out object dataOut, out string error)
    {
        menu.Set_Appserver(Server, Service);
        return menu.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error);
    }

    private void Login()
    {
        object dataOut;
        string error;
        Assert.Equal(0, Login("ana", out dataOut, out error));
    }

    private void LoseConnection()
    {
        host.Close();
        host = AppServerStandIn.Open(Server, Service);
    }

    /// <summary>
    /// Casts the reply, so a dataOut that is not an object array fails here with an
    /// InvalidCastException.
    /// </summary>
    private object[] Generic(object dataIn)
    {
        object dataOut;
        menu.Generic(dataIn, out dataOut);
        return (object[])dataOut;
    }

    [Fact]
    public void ProgramLogin_ReturnsTheServersAnswer()
    {
        object dataOut;
        string error;
        Assert.Equal(0, Login("ana", out dataOut, out error));
        Assert.Equal(new object[] { "ana" }, dataOut);
        Assert.Equal("", error);
        Assert.Equal(1, Login("", out dataOut, out error));
        Assert.Equal("Usuario requerido", error);
    }

    [Fact]
    public void ProgramLogin_WhereNothingListens_Returns0WithTheErrorAndDisposes()
    {
        // Port 18809 is one above the hosted port, and nothing listens there.
        menu.Set_Appserver("127.0.0.1:18809", Service);
        object dataOut;
        string error;
        Assert.Equal(0, menu.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
        Assert.Equal(0, dataOut);
        Assert.Contains("refused", error);
        menu.Dispose();
    }

    [Fact]
    public void Generic_ReturnsTheReply()
    {
        Login();
        object dataOut;
        Assert.Equal(2, menu.Generic(new object[] { "a", 7 }, out dataOut));
        Assert.Equal(new object[] { "ana", "", "", "a", 7 }, dataOut);
    }

    [Fact]
    public void BuscarFechaServidor_ReturnsTheServersClock()
    {
        Login();
        Assert.InRange(menu.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidas_AndAsignaEmpresa_AreKeptInTheSession()
    {
        Login();
        menu.ActualizarSalidas("PRG01");
        menu.AsignaEmpresa(new object[] { "EMP1" });
        // An empty input leaves exactly the three session values, showing that both calls changed
        // the state of the same server session.
        Assert.Equal(new object[] { "ana", "EMP1", "PRG01" }, Generic(new object[0]));
    }

    [Fact]
    public void BuscarPathProgramaArreglo_ReturnsAPathPerProgram()
    {
        Login();
        object dataOut;
        menu.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "-x", "ADM", "ana", out dataOut);
        Assert.Equal(new object[] { "ADM/ana/P1.exe -x", "ADM/ana/P2.exe -x" }, dataOut);
    }

    [Fact]
    public void GenerarRMT_ReturnsTheServersResult()
    {
        Login();
        Assert.Equal(3, menu.GenerarRMT(new object[] { 1, 2, 3 }));
    }

    [Fact]
    public void EjecutarSQL_ReturnsTheReply()
    {
        Login();
        object dataOut;
        string error;
        Assert.Equal(0, menu.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
        Assert.Equal(new object[] { "ana", "SELECT 1" }, dataOut);
        Assert.Equal("", error);
    }

    [Fact]
    public void AS_ApplyUpdates_ThenAS_GetRecords_ReturnsTheRecords()
    {
        Login();
        int errors, recsOut;
        object owner = null, prm = new object[] { "p" };
        Assert.Equal(DBNull.Value, menu.AS_ApplyUpdates("clientes", new object[] { "r1", "r2" }, 0, out errors, ref owner));
        Assert.Equal(0, errors);
        Assert.Equal(new object[] { "r1", "r2" }, menu.AS_GetRecords("clientes", -1, out recsOut, 0, "SELECT", ref prm, ref owner));
        Assert.Equal(2, recsOut);
        Assert.Equal(new object[] { "ana", "SELECT", "p" }, owner);
        Assert.Equal("", prm);
    }

    [Fact]
    public void AS_Execute_ReturnsItsParams()
    {
        Login();
        int errors;
        object owner = null, prm = null;
        menu.AS_ApplyUpdates("facturas", "r1", 0, out errors, ref owner);
        menu.AS_Execute("facturas", "UPDATE", ref prm, ref owner);
        Assert.Equal(1, prm);
        Assert.Equal("UPDATE", owner);
    }

    [Fact]
    public void AS_GetProviderNames_AndAS_GetParams()
    {
        Login();
        int errors;
        object owner = null;
        menu.AS_ApplyUpdates("empleados", "r1", 0, out errors, ref owner);
        // Contains rather than Equal, because providers stored by earlier tests in this process
        // are listed as well.
        Assert.Contains("empleados", ((string)menu.AS_GetProviderNames()).Split(','));
        Assert.Equal(new object[] { "empleados", 1 }, menu.AS_GetParams("empleados", ref owner));
    }

    [Fact]
    public void AS_DataRequest_AndAS_RowRequest()
    {
        Login();
        int errors;
        object owner = null;
        menu.AS_ApplyUpdates("cargos", new object[] { "r1", "r2" }, 0, out errors, ref owner);
        Assert.Equal(new object[] { "q", "r1", "r2" }, menu.AS_DataRequest("cargos", new object[] { "q" }));
        // The row is used as an index into the stored records, so 1 gives the second one, "r2".
        Assert.Equal("r2", menu.AS_RowRequest("cargos", 1, 0, ref owner));
    }

    [Fact]
    public void Dispose_ClosesTheChannel()
    {
        Login();
        menu.Dispose();
        Assert.Throws<COMException>(() => menu.BuscarFechaServidor());
    }

    [Fact]
    public void LostConnection_RetryingMembers_LogInAgainAndRetryOnce()
    {
        Login();
        object owner = null, prm = DBNull.Value;
        int count;
        LoseConnection();
        menu.AS_GetRecords("sedes", -1, out count, 0, "", ref prm, ref owner);
        Assert.Equal(new object[] { "ana", "", "" }, owner);
    }

    // Mono reports the lost connection as a timeout, after which the server may already have run
    // the call, so SQL and updates are not sent again.
    [Fact]
    public void Timeout_EjecutarSQLAndAS_ApplyUpdates_AskToLogInAgain()
    {
        Login();
        object dataOut, owner = null;
        string error;
        int count;
        LoseConnection();
        Assert.EndsWith(LogInAgain, Assert.Throws<COMException>(() => menu.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error)).Message);
        Login();
        LoseConnection();
        Assert.EndsWith(LogInAgain, Assert.Throws<COMException>(() => menu.AS_ApplyUpdates("sedes", "r1", 0, out count, ref owner)).Message);
    }

    [Fact]
    public void LostConnection_GenericAndBuscarFechaServidor_AskToLogInAgain()
    {
        Login();
        LoseConnection();
        Assert.EndsWith(LogInAgain, Assert.Throws<COMException>(() => Generic(new object[0])).Message);
        Login();
        LoseConnection();
        Assert.EndsWith(LogInAgain, Assert.Throws<COMException>(() => menu.BuscarFechaServidor()).Message);
    }

    [Fact]
    public void LostConnection_WhenTheNewLoginIsRefused_ThrowsItsError()
    {
        object dataOut, owner = null, prm = DBNull.Value;
        string error;
        int count;
        // The session already holds a refused login, so the new login after the reconnect is
        // refused the same way.
        Assert.Equal(1, Login("", out dataOut, out error));
        LoseConnection();
        // The login error text is expected as the COMException's whole message.
        Assert.Equal("Usuario requerido", Assert.Throws<COMException>(() => menu.AS_GetRecords("sedes", -1, out count, 0, "", ref prm, ref owner)).Message);
    }

    [Fact]
    public void ServerFault_ReachesTheClientWithItsOwnMessage()
    {
        menu.Set_Appserver(Server, Service);
        Assert.Equal("Sesión sin ingreso: llame primero a ProgramLogin", Assert.Throws<COMException>(() => menu.AsignaEmpresa(new object[] { "EMP1" })).Message);
    }

    [Fact]
    public void Input_IsConvertedAsTheContractTakesIt()
    {
        Login();
        Assert.Equal("", Generic(DBNull.Value).Last());
        int recsOut;
        object owner = null, prm = DBNull.Value;
        menu.AS_GetRecords("vacio", -1, out recsOut, 0, null, ref prm, ref owner);
        Assert.Equal(new object[] { "ana", "", "" }, owner);
        prm = 5;
        menu.AS_GetRecords("vacio", -1, out recsOut, 0, "C", ref prm, ref owner);
        // A single value of 5 travels as an array of one element.
        Assert.Equal(new object[] { "ana", "C", 5 }, owner);
        // AS_DataRequest's contract takes an object array, and a plain 5 is expected to fail the
        // conversion.
        Assert.Throws<InvalidCastException>(() => menu.AS_DataRequest("vacio", 5));
    }
}
