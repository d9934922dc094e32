/*
 * Drives KGnLgent through IKGnLgent and Midas.IAppServer against AppServer.Servidor, hosted in the
 * same process. Each test instance starts its own host in the constructor, logs in as admin, and
 * closes the host in Dispose. Inicia replaces the static connection with a new in-memory database,
 * so every test starts from the rows in datos.sql. Server failures are expected to reach the
 * client as COMException carrying the server's message. Two tests shorten the client timeout to
 * show that the server still completes the late call, once.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using KGnLgentBD;
using Xunit;

//KGnLgent usado como lo usa un cliente COM, contra el servidor de aplicaciones de stubs/AppServer
public class KGnLgentTests : IDisposable
{
	/// <summary>
	/// Post-incremented per instance, so the first test listens on 18600, the next on 18601, and so
	/// on. A test never reuses the address of the host closed by the one before.
	/// </summary>
	private static int puerto = 18600;
	private string direccion = "net.tcp://localhost:" + puerto++ + "/";
	private ServiceHost host;
	private IKGnLgent cliente;
	private Midas.IAppServer midas;
	/// <summary>
	/// OwnerData passed by ref to every AS_ call. It starts as null and the tests never set it
	/// themselves.
	/// </summary>
	private object propietario;
	//Ocupa la base unos segundos y luego registra una salida
	private const string Lenta = "INSERT INTO salidas SELECT 'admin', 'lenta', max(x) FROM (WITH RECURSIVE c(x) AS (SELECT 1 UNION ALL SELECT x + 1 FROM c WHERE x < 5000000) SELECT x FROM c)";

	public KGnLgentTests()
	{
		// The host must be listening before Conecta, because the login is a call to the server.
		host = AppServer.Servidor.Inicia(direccion, "KGnLgentWCF");
		cliente = Conecta("admin", "kactus");
		midas = (Midas.IAppServer)cliente;
	}

	public void Dispose()
	{
		host.Close();
	}

	/// <summary>
	/// Set_Appserver must come before ProgramLogin. The login array is user then key, and the
	/// result is 0 on success and 1 when the server finds no matching row in usuarios.
	/// </summary>
	private int Login(IKGnLgent pCliente, string pStUsuario, string pStClave, out object pDatos, out string pStError)
	{
		pCliente.Set_Appserver(direccion, "KGnLgentWCF");
		return pCliente.ProgramLogin(new object[] { pStUsuario, pStClave }, out pDatos, out pStError);
	}

	/// <summary>
	/// Fails the test unless the login succeeds and the server echoes the user as the only element
	/// of the returned data.
	/// </summary>
	private IKGnLgent Conecta(string pStUsuario, string pStClave)
	{
		IKGnLgent nuevo = new KGnLgent();
		object datos;
		string error;
		Assert.Equal(0, Login(nuevo, pStUsuario, pStClave, out datos, out error));
		Assert.Equal(new object[] { pStUsuario }, datos);
		return nuevo;
	}

	private int Sql(out object pDatos, out string pStError, params object[] pDataIN)
	{
		return cliente.EjecutarSQL(pDataIN, out pDatos, out pStError);
	}

	/// <summary>
	/// Asserts a 0 result and casts the data. Queries give an array of rows, each an object[].
	/// Statements without columns give a one-element array with the affected row count.
	/// </summary>
	private object[] Sql(params object[] pDataIN)
	{
		object datos;
		string error;
		Assert.Equal(0, Sql(out datos, out error, pDataIN));
		return (object[])datos;
	}

	private object[] Registros(int pCuenta, string pStComando, object pParams, out int pRecibidos, string pStProveedor = "empleados")
	{
		return (object[])midas.AS_GetRecords(pStProveedor, pCuenta, out pRecibidos, 0, pStComando, ref pParams, ref propietario);
	}

	//Acorta el tiempo de espera del canal actual del cliente
	private void TiempoDeEspera(double pSegundos)
	{
		((IContextChannel)typeof(KGnLgent).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cliente)).OperationTimeout = TimeSpan.FromSeconds(pSegundos);
	}

	/// <summary>
	/// Inicia builds a new database from datos.sql, so rows added earlier, including users inserted
	/// by a test, no longer exist after this.
	/// </summary>
	private void Reinicia()
	{
		host.Close();
		host = AppServer.Servidor.Inicia(direccion, "KGnLgentWCF");
	}

	[Fact]
	public void LoginDevuelveUsuarioYRechazaClaveErrada()
	{
		object datos;
		string error;
		// A fresh client, with the right user but the wrong key, gets 1 and the server's rejection
		// text.
		Assert.Equal(1, Login(new KGnLgent(), "admin", "otra", out datos, out error));
		Assert.Contains("no válidos", error);
	}

	[Fact]
	public void GenericLlevaUsuarioYEmpresaDeLaSesion()
	{
		cliente.AsignaEmpresa(new object[] { "EMP01" });
		object datos;
		// The server prefixes the input with the session's user and the company set just before:
		// {"x", 5} becomes {"admin", "EMP01", "x", 5}.
		Assert.Equal(0, cliente.Generic(new object[] { "x", 5 }, out datos));
		Assert.Equal(new object[] { "admin", "EMP01", "x", 5 }, datos);
		// DBNull.Value as input is expected to reach the server as a single empty string.
		cliente.Generic(DBNull.Value, out datos);
		Assert.Equal(new object[] { "admin", "EMP01", "" }, datos);
	}

	[Fact]
	public void FechaDelServidor()
	{
		Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
	}

	[Fact]
	public void SalidaQuedaRegistrada()
	{
		cliente.ActualizarSalidas("NM");
		// Only user and program are compared, since the third column holds the server's
		// DateTime.Now.
		Assert.Equal(new object[] { new object[] { "admin", "NM" } }, Sql("SELECT usuario, programa FROM salidas"));
	}

	[Fact]
	public void RutasDeProgramasConyDesconocido()
	{
		object datos;
		cliente.BuscarPathProgramaArreglo(new object[] { "NM", "XX" }, "/p", "A", "admin", out datos);
		// NM is found in programas, and its path is joined to the parameters with a space. XX has
		// no row and gives an empty string.
		Assert.Equal(new object[] { @"C:\Kactus\Nomina.exe /p", "" }, datos);
	}

	[Fact]
	public void GenerarRMTNumeraLasSolicitudes()
	{
		// Numbers come from last_insert_rowid, so the first two requests on the fresh database get
		// 1 and 2.
		Assert.Equal(1, cliente.GenerarRMT(new object[] { "a", 1 }));
		Assert.Equal(2, cliente.GenerarRMT(new object[] { "b" }));
		Assert.Equal(new object[] { new object[] { "admin", "b" } }, Sql("SELECT usuario, datos FROM rmt WHERE numero = ?", 2L));
	}

	[Fact]
	public void EjecutarSQLConsultaModificaYReportaError()
	{
		Assert.Equal(new object[] { new object[] { "Luis Gómez" } }, Sql("SELECT nombre FROM empleados WHERE codigo = ?", 2));
		// An UPDATE returns no columns, so the result is the count of changed rows: the two
		// Analista rows.
		Assert.Equal(new object[] { 2 }, Sql("UPDATE empleados SET cargo = ? WHERE cargo = ?", "Jefe", "Analista"));
		object datos;
		string error;
		Assert.Equal(1, Sql(out datos, out error, "SELECT * FROM inexistente"));
		Assert.Contains("inexistente", error);
		//el servidor completa la sentencia después de vencido el tiempo de espera: no se envía de nuevo
		TiempoDeEspera(0.3);
		// Lenta runs longer than 0.3 seconds, so the client times out. The single row counted next
		// shows the server ran the statement once and no retry was sent.
		Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => Sql(out datos, out error, Lenta)).Message);
		Assert.Equal(new object[] { new object[] { 1L } }, Sql("SELECT count(*) FROM salidas"));
	}

	[Fact]
	public void NombresYParametrosDeProveedores()
	{
		// Providers are the database tables, listed by name in alphabetical order and joined with
		// newlines.
		Assert.Equal("empleados\nprogramas\nrmt\nsalidas\nusuarios", midas.AS_GetProviderNames());
		Assert.Equal(new object[] { "codigo", "nombre", "cargo" }, midas.AS_GetParams("empleados", ref propietario));
	}

	[Fact]
	public void GetRecordsConCuentaYParametros()
	{
		int recibidos;
		// Count 2 keeps the first two rows. Integer columns come back as long, hence 1L.
		Assert.Equal(new object[] { new object[] { 1L, "Ana Pérez", "Analista" }, new object[] { 2L, "Luis Gómez", "Contador" } }, Registros(2, null, DBNull.Value, out recibidos));
		Assert.Equal(2, recibidos);
		Assert.Equal(3, Registros(-1, "", DBNull.Value, out recibidos).Length);
		Assert.Equal(3, recibidos);
		// Positional parameters are given as an array. The next call shows that a single non-array
		// parameter is accepted too.
		Assert.Equal(new object[] { new object[] { "Marta Ruiz" } }, Registros(-1, "SELECT nombre FROM empleados WHERE cargo = ? AND codigo > ?", new object[] { "Analista", 1 }, out recibidos));
		Assert.Equal(new object[] { new object[] { "Contador" } }, Registros(-1, "SELECT cargo FROM empleados WHERE codigo = ?", 2, out recibidos));
	}

	[Fact]
	public void ApplyUpdatesInsertaYCuentaRechazos()
	{
		int errores;
		// A delta with no rejections yields DBNull.Value.
		Assert.Equal(DBNull.Value, midas.AS_ApplyUpdates("empleados", new object[] { new object[] { 4, "Rosa Díaz", null } }, -1, out errores, ref propietario));
		Assert.Equal(0, errores);
		// Code 1 already exists, so its insert raises a SqliteException. That row alone is
		// returned and counted, while row 5 is still inserted.
		object rechazadas = midas.AS_ApplyUpdates("empleados", new object[] { new object[] { 5, "Juan Mora", "Auxiliar" }, new object[] { 1, "Repetido", "X" } }, -1, out errores, ref propietario);
		Assert.Equal(1, errores);
		Assert.Equal(new object[] { new object[] { 1, "Repetido", "X" } }, rechazadas);
		Assert.Equal(new object[] { new object[] { 4L }, new object[] { 5L } }, Sql("SELECT codigo FROM empleados WHERE codigo > 3"));
		//otra sesión ocupa la base: el servidor aplica el delta después de vencido el tiempo de espera, y una sola vez
		IKGnLgent otro = Conecta("admin", "kactus");
		// The other session holds the server's connection lock while Lenta runs. The 200 ms sleep
		// lets it start before the short timeout is set.
		Task lenta = Task.Run(() => otro.EjecutarSQL(new object[] { Lenta }, out object datos, out string error));
		Thread.Sleep(200);
		TiempoDeEspera(0.3);
		Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => midas.AS_ApplyUpdates("salidas", new object[] { new object[] { "admin", "NM", null } }, -1, out errores, ref propietario)).Message);
		lenta.Wait();
		// Lenta's row comes before NM, so the delta waited for the lock and was applied exactly
		// once after the client gave up.
		Assert.Equal(new object[] { new object[] { "lenta" }, new object[] { "NM" } }, Sql("SELECT programa FROM salidas"));
	}

	[Fact]
	public void RowRequestDevuelveLaFila()
	{
		// The row values are matched against the leading columns, here codigo = 2.
		Assert.Equal(new object[] { 2L, "Luis Gómez", "Contador" }, midas.AS_RowRequest("empleados", new object[] { 2 }, 0, ref propietario));
	}

	[Fact]
	public void DataRequestConDatosYConNulo()
	{
		// Each value is matched separately on the first column, and the matches are concatenated
		// in input order.
		Assert.Equal(new object[] { new object[] { 1L, "Ana Pérez", "Analista" }, new object[] { 3L, "Marta Ruiz", "Analista" } }, midas.AS_DataRequest("empleados", new object[] { 1, 3 }));
		Assert.Empty((object[])midas.AS_DataRequest("empleados", DBNull.Value));
	}

	[Fact]
	public void ExecuteConParametrosEmpaquetados()
	{
		// Each {name, value} pair is bound as the parameter @name.
		object parametros = new object[] { new object[] { "cargo", "Gerente" }, new object[] { "codigo", 2 } };
		midas.AS_Execute("empleados", "UPDATE empleados SET cargo = @cargo WHERE codigo = @codigo", ref parametros, ref propietario);
		Assert.Equal(new object[] { new object[] { "Gerente" } }, Sql("SELECT cargo FROM empleados WHERE codigo = 2"));
	}

	[Fact]
	public void FallaDelServidorLlegaComoCOMException()
	{
		int recibidos;
		// The server throws a FaultException for a provider that is not a table, and its text must
		// survive into the COMException.
		COMException e = Assert.Throws<COMException>(() => Registros(-1, "", DBNull.Value, out recibidos, "nomina"));
		Assert.Contains("Proveedor desconocido: nomina", e.Message);
	}

	[Fact]
	public void SesionPerdidaSeReabreConElLoginGuardado()
	{
		Sql("INSERT INTO usuarios VALUES ('temporal', 'clave')");
		IKGnLgent temporal = Conecta("temporal", "clave");
		Reinicia();
		int recibidos;
		Assert.Equal(3, Registros(-1, "", DBNull.Value, out recibidos).Length);
		//la base nueva ya no tiene al usuario temporal: el nuevo login es rechazado
		object parametros = DBNull.Value;
		// After the restart, admin's request above succeeds, but this client's request fails with
		// the login rejection text. This shows the request led to a new login with the stored
		// user, which the new database lacks.
		COMException e = Assert.Throws<COMException>(() => ((Midas.IAppServer)temporal).AS_GetRecords("empleados", -1, out recibidos, 0, "", ref parametros, ref propietario));
		Assert.Contains("no válidos: temporal", e.Message);
	}

	[Fact]
	public void DisposeCierraElCanal()
	{
		((IDisposable)cliente).Dispose();
		// After Dispose, any further call is expected to fail as a COMException.
		Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
	}
}
