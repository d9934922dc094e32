// Hace la parte del programa anfitrión (un cliente MIDAS de Delphi): crea KGnLgentBD.KGnLgent
// y lo usa solo por IKGnLgent y Midas.IAppServer.
using System;
using KGnLgentBD;

public static class Ejemplo
{
	public static void Main(string[] args)
	{
		// Arguments are read by position: address, service, user, key, provider, and the statement
		// for EjecutarSQL. With fewer than six, only the usage line is printed and no client is
		// created.
		if (args.Length < 6)
		{
			Console.WriteLine("Uso: Ejemplo.exe direccion servicio usuario clave proveedor sentencia");
			return;
		}
		IKGnLgent kgn = new KGnLgent();
		// This cast reuses the same instance rather than creating a second client, so the AS_
		// calls below go through the object that was logged in.
		Midas.IAppServer midas = (Midas.IAppServer)kgn;
		object datos;
		string error;
		try
		{
			kgn.Set_Appserver(args[0], args[1]);
			if (kgn.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) != 0)
			{
				Console.WriteLine("Login rechazado: " + error);
				return;
			}
			Console.WriteLine("Login: " + Texto(datos));
			kgn.AsignaEmpresa(new object[] { "01" });
			Console.WriteLine("Fecha del servidor: " + kgn.BuscarFechaServidor());
			Console.WriteLine("Proveedores:\n" + midas.AS_GetProviderNames());
			int recibidos;
			object parametros = DBNull.Value, propietario = null;
			// Count -1 with an empty CommandText and DBNull.Value parameters asks for every row of
			// the provider named in args[4].
			object registros = midas.AS_GetRecords(args[4], -1, out recibidos, 0, "", ref parametros, ref propietario);
			Console.WriteLine(recibidos + " registros de " + args[4] + ": " + Texto(registros));
			int resultado = kgn.EjecutarSQL(new object[] { args[5] }, out datos, out error);
			Console.WriteLine("EjecutarSQL: " + resultado + " " + Texto(datos) + error);
		}
		finally
		{
			((IDisposable)kgn).Dispose();
		}
	}

	/// <summary>
	/// Recursive: nested object arrays become bracketed lists. For example, {1, {"a", null}} gives
	/// "[1, [a, ]]", because Convert.ToString of null is empty.
	/// </summary>
	private static string Texto(object valor)
	{
		object[] arreglo = valor as object[];
		return arreglo == null ? Convert.ToString(valor) : "[" + string.Join(", ", Array.ConvertAll(arreglo, Texto)) + "]";
	}
}
