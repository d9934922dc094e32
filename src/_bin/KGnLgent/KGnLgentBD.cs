using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KGnLgentBD.ServiceReference   //  INICIO NAMESPASE " KGnLgentBD.ServiceReference "
{

  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0"), System.ServiceModel.ServiceContractAttribute(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKGnLgentWCF", SessionMode = System.ServiceModel.SessionMode.Required)]
	public interface IAppServerWcf
	{
		
		[System.ServiceModel.OperationContractAttribute(Action = "http://kactus/IKGnLgentWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKGnLgentWCF/AS_ApplyUpdatesResponse")]
		[ServiceKnownType(typeof(object[]))]
		object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
		
		[OperationContract(Action="http://kactus/IKGnLgentWCF/AS_GetRecords", ReplyAction="http://kactus/IKGnLgentWCF/AS_GetRecordsResponse")]
		[ServiceKnownType(typeof(object[]))]
		object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, 
        ref object OwnerData);
		
		[ServiceKnownType(typeof(object[]))]
		[OperationContract(Action="http://kactus/IKGnLgentWCF/AS_DataRequest", ReplyAction="http://kactus/IKGnLgentWCF/AS_DataRequestResponse")]
		object AS_DataRequest(string ProviderName, 
        object[] Data);
		
		[OperationContract(Action="http://kactus/IKGnLgentWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKGnLgentWCF/AS_GetProviderNamesResponse")]
		object AS_GetProviderNames();
		
		[OperationContract(Action="http://kactus/IKGnLgentWCF/AS_GetParams", ReplyAction="http://kactus/IKGnLgentWCF/AS_GetParamsResponse")]
		[ServiceKnownType(typeof(object[]))]
		object AS_GetParams(string ProviderName, 
        ref object OwnerData);
		
		[OperationContract(Action="http://kactus/IKGnLgentWCF/AS_RowRequest", ReplyAction="http://kactus/IKGnLgentWCF/AS_RowRequestResponse")]
		[ServiceKnownType(typeof(object[]))]
		object AS_RowRequest(string ProviderName, object Row, int RequestType, 
        ref object OwnerData);
		
		[ServiceKnownType(typeof(object[]))]
		[OperationContract(Action="http://kactus/IKGnLgentWCF/AS_Execute", ReplyAction="http://kactus/IKGnLgentWCF/AS_ExecuteResponse")]
		void AS_Execute(string ProviderName, string CommandText, 
        ref object Params, 
        ref object OwnerData);
		
		[ServiceKnownType(typeof(object[]))]
		[OperationContract(Action="http://kactus/IKGnLgentWCF/ProgramLogin", ReplyAction="http://kactus/IKGnLgentWCF/ProgramLoginResponse")]
		int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
		
		[OperationContract(Action="http://kactus/IKGnLgentWCF/Generic", ReplyAction="http://kactus/IKGnLgentWCF/GenericResponse")]
		[ServiceKnownType(typeof(object[]))]
		int Generic(object[] pDataIN, out object[] pDataOUT);
		
		[OperationContract(Action="http://kactus/IKGnLgentWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKGnLgentWCF/BuscarFechaServidorResponse")]
		System.DateTime BuscarFechaServidor();
		
		[OperationContract(Action="http://kactus/IKGnLgentWCF/ActualizarSalidas", ReplyAction="http://kactus/IKGnLgentWCF/ActualizarSalidasResponse")]
		void ActualizarSalidas(string pStCodProg);
		
		[OperationContract(Action="http://kactus/IKGnLgentWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKGnLgentWCF/BuscarPathProgramaArregloResponse")]
		[ServiceKnownType(typeof(object[]))]
		void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
		
		[ServiceKnownType(typeof(object[]))]
		[OperationContract(Action="http://kactus/IKGnLgentWCF/GenerarRMT", ReplyAction="http://kactus/IKGnLgentWCF/GenerarRMTResponse")]
		int GenerarRMT(object[] pDataIN);
		
		[OperationContract(Action="http://kactus/IKGnLgentWCF/AsignaEmpresa", ReplyAction="http://kactus/IKGnLgentWCF/AsignaEmpresaResponse")]
		[ServiceKnownType(typeof(object[]))]
		void AsignaEmpresa(object[] pDataIN);
		
		[OperationContract(Action="http://kactus/IKGnLgentWCF/EjecutarSQL", ReplyAction="http://kactus/IKGnLgentWCF/EjecutarSQLResponse")]
		[ServiceKnownType(typeof(object[]))]
		int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}   // FIN NAMESPASE " KGnLgentBD.ServiceReference "
namespace KGnLgentBD  //  INICIO NAMESPASE " KGnLgentBD"
{



[ComVisible(true)]
[ClassInterface(ClassInterfaceType.AutoDual)]
[Guid("3135D3AC-E855-430F-8A57-CF2C7F6ECA39")]
[ProgId("KGnLgentBD.KGnLgent")]
public class KGnLgent: KGnLgentBD.IKGnLgent, Midas.IAppServer,System.IDisposable
{
	public object AS_ApplyUpdates(string ProviderName, object Delta,
        int MaxErrors,
        out int ErrorCount, 
        ref object OwnerData)
	{   
		try
		{
			object res;
		    res =  com.AS_ApplyUpdates( ProviderName,  Delta,MaxErrors,out ErrorCount,ref OwnerData);

			if (res == null){return System.DBNull.Value;}
			return res ;
		}
		catch (System.ServiceModel.FaultException e)
		{throw new COMException(e.Message);}
		catch (System.ServiceModel.CommunicationException)
		{
			InicializaServer();
		    object res ;
		    res = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
		   
		    if (res == null) { return System.DBNull.Value; }
		    return res;
		}
		catch (System.TimeoutException e)
		{
		    InicializaServer();
		    //el servidor pudo haber aplicado ya el delta: no se envía de nuevo
		    throw new COMException(e.GetType().FullName + MensajeInactividad);
		}
		catch (System.Exception ex)
		{
			throw new COMException(ex.GetType().FullName + ex.Message);}
	}
	public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, 	ref object Params, 
		ref object OwnerData)
	{
		if (CommandText == null) { CommandText = ""; }
		if (Params is System.DBNull) { Params = ""; }

		object[] xParams;

		if (Params is object[] && !(Params is System.DBNull)) { xParams = (object[])Params; }
		else
		{
			xParams = new object[1];
			xParams[0] = Params;
		}

		try
		{
		    object res;
		    res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref xParams, ref OwnerData);

			Params = "";
		   return res;
		}
		catch (System.ServiceModel.FaultException e)
		{throw new COMException(e.Message); }
		catch (System.ServiceModel.CommunicationException)
		{
			InicializaServer();

			object res;
			res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref xParams, ref OwnerData);
			Params = "";
			return res;
		}
		catch (System.TimeoutException)
		{
			InicializaServer();

			object res;
			res = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref xParams, ref OwnerData);
			Params = "";
			return res; 
		}
		catch (System.Exception ex)
		{
			throw new COMException(ex.GetType().FullName + ex.Message);
		}
	}
	public object AS_DataRequest(string ProviderName, 
		object Data)
	{
	object[] xData;

		if (!(Data is System.DBNull))
		{
			xData = (object[])Data;
		}
		else 
		{
			xData = new object[1];
			xData[0] = "";
		}

		try
		{
		    return com.AS_DataRequest(ProviderName, xData);				
		}
		catch (System.ServiceModel.FaultException e)
		{																																						
			throw new COMException(e.Message);																										
		}
		catch (System.ServiceModel.CommunicationException)
		{																																						
			InicializaServer();																												
            return com.AS_DataRequest(ProviderName, xData);																
		}																																						
		catch (System.TimeoutException e)																														
		{																																						
			throw new COMException(e.GetType().FullName + MensajeInactividad);
		}
		catch (System.Exception ex)
		{
			throw new COMException(ex.GetType().FullName + ex.Message);
		}
	}
	public object AS_GetProviderNames()
	{
		try
		{
		    return com.AS_GetProviderNames();
		
		}
		catch (System.ServiceModel.FaultException e)
		{															
			throw new COMException(e.Message);								
		}
		catch (System.ServiceModel.CommunicationException)
		{																														
			InicializaServer();																
 		    return com.AS_GetProviderNames();																			
		}																														
		catch (System.TimeoutException e)																						
		{																														
			throw new COMException(e.GetType().FullName + MensajeInactividad);
		}
		catch (System.Exception ex)
		{
			throw new COMException(ex.GetType().FullName + ex.Message);
		}
	}
	public object AS_GetParams(string ProviderName, 
		ref object OwnerData)
	{
		try
		{
		   return com.AS_GetParams(ProviderName, ref OwnerData);
		}
		catch (System.ServiceModel.FaultException e)
		{																													
			throw new COMException(e.Message);								
		}
		catch (System.ServiceModel.CommunicationException)
		{																														
			InicializaServer();																				
		    return com.AS_GetParams(ProviderName, ref OwnerData);																	
		}																														
		catch (System.TimeoutException e)																						
		{																														
			throw new COMException(e.GetType().FullName + MensajeInactividad);
		}
		catch (System.Exception ex)
		{
			throw new COMException(ex.GetType().FullName + ex.Message);
		}
	}
		public object AS_RowRequest(string ProviderName, object Row, int RequestType, 
			ref object OwnerData)
	{
		try
		{
		    return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
		}
		catch (System.ServiceModel.FaultException e)
		{																													
			throw new COMException(e.Message);								
		}
		catch (System.ServiceModel.CommunicationException)
		{																														
			InicializaServer();																				
		    return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);																	
		}		
		catch (System.TimeoutException e)																						
		{																														
			throw new COMException(e.GetType().FullName + MensajeInactividad);
		}
		catch (System.Exception ex)
		{
			throw new COMException(ex.GetType().FullName + ex.Message);
		}
	}
	public void AS_Execute(string ProviderName, string CommandText,
		ref object Params,
		ref object OwnerData)
	{
		try
		{
		    com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
		}
		catch (System.ServiceModel.FaultException e)
		{																													
			throw new COMException(e.Message);								
		}
		catch (System.ServiceModel.CommunicationException e)
		{																														
			throw new COMException(e.Message);
		}																														
		catch (System.TimeoutException e)																						
		{																														
			throw new COMException(e.GetType().FullName + MensajeInactividad);
		}
		catch (System.Exception ex)
		{
			throw new COMException(ex.GetType().FullName + ex.Message);
		}
	}
	private string MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

	public void Set_Appserver(string valueA, string valueB)
	{
		g_direccion = valueA;
		g_servicio = valueB;
		if (com != null) { ((IClientChannel)com).Abort(); }
	    this.com = new KactusDiscovery.ServiceWrapper<KGnLgentBD.ServiceReference.IAppServerWcf>(valueA, valueB).Channel;
	}	
	//Metodo Login
	public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
	{
		try
		{
			g_data_in = p_data_in;
			object[] data_in = (object[])p_data_in;
			object[] result;
		    int returnValue = com.ProgramLogin(data_in, out result, out p_txtError);
			p_data_out = result;
			return returnValue;
		}
		catch (System.ServiceModel.FaultException e)
		{																													
			throw new COMException(e.Message);								
		}
		catch (System.ServiceModel.CommunicationException e)
		{	
			p_data_out =0;
			p_txtError =e.Message;
			return 1;
		}


		catch (System.TimeoutException e)																						
		{																														
			p_data_out =0;
			p_txtError =e.Message;
			return 1;
		}
		catch (System.Exception ex)
		{
			throw new COMException(ex.Message);
		}
	}
	//Metodo Genérico

	public int Generic(object pDataIN, out object pDataOUT)
	{

		object[] xDataIN;
		if (pDataIN is System.DBNull)
		{
			xDataIN = new object[1];
			xDataIN[0] = "";
		}
		else
		{
			xDataIN = (object[])pDataIN;
		}

		try
		{
			object[] xDataOUT ;
		    int returnValue = com.Generic(xDataIN, out xDataOUT);
			pDataOUT = xDataOUT;
			return returnValue;
		}
		catch (System.ServiceModel.FaultException e)
		{																													
			throw new COMException(e.Message);								
		}
		catch (System.ServiceModel.CommunicationException e)
		{																														
			throw new COMException(e.GetType().FullName+MensajeInactividad);
		}																														
		catch (System.TimeoutException e)																						
		{																														
			throw new COMException(e.GetType().FullName + MensajeInactividad);
		}
		catch (System.Exception ex)
		{
			throw new COMException(ex.GetType().FullName + ex.Message);
		}
	}
		//Metodo BuscarFechaServidor

	public DateTime BuscarFechaServidor()
	{
		try
		{
		    return com.BuscarFechaServidor();
		}
		catch (System.ServiceModel.FaultException e)
		{																													
			throw new COMException(e.Message);								
		}
		catch (System.ServiceModel.CommunicationException e)
		{																														
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad); 
		}																														
		catch (System.TimeoutException e)																						
		{																														
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);	
		}
		catch (System.Exception ex)
		{
			throw new COMException(ex.GetType().FullName + "  " + ex.Message);	
		}
	}

	public void Dispose()
	{
		if (com != null)
		   {
			 if (((IClientChannel)com).State == CommunicationState.Faulted)
			    
			     {
			          ((IClientChannel)com).Abort();				                           
			      }
			       else
				     {
					      ((IClientChannel)com).Close();
				     }
			   }
	}
	public void ActualizarSalidas(string pStCodProg)
	{
		try
		{
		    com.ActualizarSalidas(pStCodProg);
		}
		catch (System.ServiceModel.FaultException e)
		{																													
			throw new COMException(e.Message);								
		}
		catch (System.ServiceModel.CommunicationException e)
		{																														
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);	
		}																														
		catch (System.TimeoutException e)																						
		{																														
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
		}																														
		catch (System.Exception ex)
		{
			throw new COMException(ex.GetType().FullName + "  " + ex.Message);
		}
	}

	public void BuscarPathProgramaArreglo(object pArrPrograma, 	
		string pStParams, string pStTipUsua, string pStCodUsua,
		out object pDataOUT)
	{
		try
		{
			object[] pArrPrograma_O = (object[])pArrPrograma;
			object[] pDataOUT_OBJ;
		    com.BuscarPathProgramaArreglo(pArrPrograma_O, pStParams, pStTipUsua, pStCodUsua, out pDataOUT_OBJ);
			pDataOUT = pDataOUT_OBJ;
		}
		catch (System.ServiceModel.FaultException e)
		{																													
			throw new COMException(e.Message);								
		}
		catch (System.ServiceModel.CommunicationException e)
		{																														
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);																				
		}																														
		catch (System.TimeoutException e)																						
		{																														
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);	
		}
		catch (System.Exception ex)
		{
			throw new COMException(ex.GetType().FullName + "  " + ex.Message);	
		}
	}
	public int GenerarRMT(object pDataIN)
	{
		try
		{
			object[] pDataIN_O = (object[])pDataIN;
		    return com.GenerarRMT(pDataIN_O);
		}
		catch (System.ServiceModel.FaultException e)
		{																													
			throw new COMException(e.Message);								
		}
		catch (System.ServiceModel.CommunicationException e)
		{																														
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);	
		}																														
		catch (System.TimeoutException e)																						
		{																														
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
		}																														
		catch (System.Exception ex)
		{
			throw new COMException(ex.GetType().FullName + "  " + ex.Message);	
		}
	}
	public void AsignaEmpresa(object pDataIN)
	{
		try
		{
			object[] pDataIN_O = (object[])pDataIN;

		    com.AsignaEmpresa(pDataIN_O);
		}
		catch (System.ServiceModel.FaultException e)
		{																													
			throw new COMException(e.Message);								
		}
		catch (System.ServiceModel.CommunicationException e)
		{																														
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);	
		}																														
		catch (System.TimeoutException e)																						
		{																														
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);	
		}
		catch (System.Exception ex)
		{
			throw new COMException(ex.GetType().FullName + "  " + ex.Message);	
		}
	}

	//Metodo EjecutarSQL

	public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
	{
		try
		{
			object[] pDataIN_O = (object[])pDataIN;
			object[] pDataOUT_O;
		    int returnValue = com.EjecutarSQL(pDataIN_O, out pDataOUT_O, out pStError);
			pDataOUT = pDataOUT_O;
		    return returnValue;
		}
		catch (System.ServiceModel.FaultException e)
		{																													
			throw new COMException(e.Message);								
		}
		catch (System.ServiceModel.CommunicationException)
		{																														
			InicializaServer();																				
			object[] pDataIN_O = (object[])pDataIN;
			object[] pDataOUT_O;
		    int returnValue = com.EjecutarSQL(pDataIN_O, out pDataOUT_O, out pStError);
			pDataOUT = pDataOUT_O;
		    return returnValue;

		}		
		catch (System.TimeoutException e)																						
		{																														
			InicializaServer();
			//el servidor pudo haber ejecutado ya la sentencia: no se envía de nuevo
			throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
		}

		catch (System.Exception ex)
		{
			throw new COMException(ex.GetType().FullName + "  " + ex.Message);	
		}
	}

	private KGnLgentBD.ServiceReference.IAppServerWcf com;
	private object g_data_in ;
	private object g_data_out ;
	private string g_Txterror ;
	private string g_direccion;
	private string g_servicio;

	private void InicializaServer()
	{
			Set_Appserver(g_direccion, g_servicio);
			if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror)==1)
			{throw new COMException(g_Txterror); }
			
	}

	private void OnChannelFaulted(object sender, EventArgs e)
	{
	}
  }

 
	[ComVisibleAttribute(true)]
	[GuidAttribute("572ED347-F0D2-4CD6-AE25-946A09C03402")]
	public interface IKGnLgent
	{
		void Set_Appserver(string valueA, string valueB);
		int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
		int Generic(object pDataIN, out object pDataOUT);
		System.DateTime BuscarFechaServidor();
		void ActualizarSalidas(string pStCodProg);
		void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);	  
		int GenerarRMT(object pDataIN);
		void AsignaEmpresa(object pDataIN);	
		int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
	}
}   // FIN NAMESPASE " KGnLgentBD"
