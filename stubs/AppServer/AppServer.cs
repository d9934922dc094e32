// Stand-in del servidor de aplicaciones Kactus, que aquí no se puede obtener: atiende el contrato
// IAppServerWcf de KGnLgentBD sobre net.tcp con una base SQLite en memoria creada desde datos.sql.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using Mono.Data.Sqlite;
using KGnLgentBD.ServiceReference;

namespace AppServer
{
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
	public class Servidor : IAppServerWcf
	{
		private static SqliteConnection conexion;
		private string usuario = "";
		private string empresa = "";

		public static void Main(string[] args)
		{
			string direccion = args.Length > 0 ? args[0] : "net.tcp://localhost:8523/";
			string servicio = args.Length > 1 ? args[1] : "KGnLgentWCF";
			ServiceHost host = Inicia(direccion, servicio);
			Console.WriteLine("Servidor de aplicaciones escuchando en " + direccion + servicio + " (Enter para terminar)");
			Console.ReadLine();
			host.Close();
		}

		//Crea la base desde datos.sql y abre el servicio; una instancia por sesión
		public static ServiceHost Inicia(string pStDireccion, string pStServicio)
		{
			conexion = new SqliteConnection("Data Source=:memory:");
			conexion.Open();
			using (StreamReader lector = new StreamReader(typeof(Servidor).Assembly.GetManifestResourceStream("datos.sql")))
			{
				new SqliteCommand(lector.ReadToEnd(), conexion).ExecuteNonQuery();
			}
			ServiceHost host = new ServiceHost(typeof(Servidor), new Uri(pStDireccion));
			KactusDiscovery.TiposConocidos.Aplica(host.AddServiceEndpoint(typeof(IAppServerWcf), new NetTcpBinding(SecurityMode.None), pStServicio));
			host.Open();
			return host;
		}

		//Ejecuta pStSQL con pParams (valores por posición, o {nombre, valor} empaquetados);
		//devuelve las filas, o {filas afectadas} si la sentencia no devuelve columnas
		private static object[] Consulta(string pStSQL, object[] pParams)
		{
			lock (conexion)
			using (SqliteCommand comando = new SqliteCommand(pStSQL, conexion))
			{
				foreach (object param in pParams ?? new object[0])
				{
					object[] empaquetado = param as object[];
					comando.Parameters.Add(empaquetado != null ? new SqliteParameter("@" + empaquetado[0], empaquetado[1]) : new SqliteParameter { Value = param });
				}
				using (SqliteDataReader lector = comando.ExecuteReader())
				{
					List<object> filas = new List<object>();
					while (lector.Read())
					{
						object[] fila = new object[lector.FieldCount];
						lector.GetValues(fila);
						filas.Add(Array.ConvertAll(fila, valor => valor is DBNull ? null : valor));
					}
					return lector.FieldCount > 0 ? filas.ToArray() : new object[] { lector.RecordsAffected };
				}
			}
		}

		//Un proveedor es una tabla de la base
		private static string[] Proveedores()
		{
			return Array.ConvertAll(Consulta("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name", null), fila => (string)((object[])fila)[0]);
		}

		private static string Proveedor(string pStNombre)
		{
			if (!Proveedores().Contains(pStNombre)) { throw new FaultException("Proveedor desconocido: " + pStNombre); }
			return pStNombre;
		}

		//Filas del proveedor cuyas primeras columnas valen pValores
		private object[] Filas(string pStProveedor, object[] pValores)
		{
			object propietario = null;
			object[] columnas = (object[])AS_GetParams(pStProveedor, ref propietario);
			string condicion = string.Join(" AND ", pValores.Select((valor, i) => columnas[i] + " = ?"));
			return Consulta("SELECT * FROM " + pStProveedor + " WHERE " + condicion, pValores);
		}

		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			string insercion = "INSERT INTO " + Proveedor(ProviderName) + " VALUES (";
			List<object> rechazadas = new List<object>();
			foreach (object[] fila in (object[])Delta)
			{
				try { Consulta(insercion + string.Join(", ", fila.Select(valor => "?")) + ")", fila); }
				catch (SqliteException) { rechazadas.Add(fila); }
			}
			ErrorCount = rechazadas.Count;
			return ErrorCount == 0 ? null : rechazadas.ToArray();
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
		{
			object[] filas = CommandText == "" ? Consulta("SELECT * FROM " + Proveedor(ProviderName), null) : Consulta(CommandText, Params);
			if (Count >= 0) { filas = filas.Take(Count).ToArray(); }
			RecsOut = filas.Length;
			return filas;
		}

		public object AS_DataRequest(string ProviderName, object[] Data)
		{
			return Data.SelectMany(valor => Filas(ProviderName, new object[] { valor })).ToArray();
		}

		public object AS_GetProviderNames()
		{
			return string.Join("\n", Proveedores());
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			return Array.ConvertAll(Consulta("PRAGMA table_info(" + Proveedor(ProviderName) + ")", null), fila => ((object[])fila)[1]);
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			return Filas(ProviderName, Row as object[] ?? new object[] { Row }).FirstOrDefault();
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			Consulta(CommandText, Params as object[] ?? new object[] { Params });
		}

		public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			pDataOUT = null;
			pStError = "";
			if (Consulta("SELECT usuario FROM usuarios WHERE usuario = ? AND clave = ?", pDataIN).Length == 0)
			{
				pStError = "Usuario o clave no válidos: " + pDataIN[0];
				return 1;
			}
			usuario = (string)pDataIN[0];
			pDataOUT = new object[] { usuario };
			return 0;
		}

		public int Generic(object[] pDataIN, out object[] pDataOUT)
		{
			pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
			return 0;
		}

		public DateTime BuscarFechaServidor()
		{
			return DateTime.Now;
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			Consulta("INSERT INTO salidas VALUES (?, ?, ?)", new object[] { usuario, pStCodProg, DateTime.Now });
		}

		public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
		{
			pDataOUT = Array.ConvertAll<object, object>(pArrPrograma, programa =>
			{
				object[] filas = Consulta("SELECT ruta FROM programas WHERE codigo = ?", new object[] { programa });
				return filas.Length == 0 ? "" : ((object[])filas[0])[0] + " " + pStParams;
			});
		}

		public int GenerarRMT(object[] pDataIN)
		{
			object[] filas = Consulta("INSERT INTO rmt (usuario, datos) VALUES (?, ?); SELECT last_insert_rowid()", new object[] { usuario, string.Join("|", pDataIN) });
			return Convert.ToInt32(((object[])filas[0])[0]);
		}

		public void AsignaEmpresa(object[] pDataIN)
		{
			empresa = Convert.ToString(pDataIN[0]);
		}

		public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			pStError = "";
			try
			{
				pDataOUT = Consulta((string)pDataIN[0], pDataIN.Skip(1).ToArray());
				return 0;
			}
			catch (SqliteException e)
			{
				pDataOUT = null;
				pStError = e.Message;
				return 1;
			}
		}
	}
}
