using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
	//Canal WCF hacia el servicio pStServicio del servidor de aplicaciones en pStDireccion (net.tcp://host:puerto/)
	public class ServiceWrapper<T>
	{
		private T channel;

		public ServiceWrapper(string pStDireccion, string pStServicio)
		{
			ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(new Uri(new Uri(pStDireccion), pStServicio)));
			TiposConocidos.Aplica(factory.Endpoint);
			channel = factory.CreateChannel();
		}

		public T Channel
		{
			get { return channel; }
		}
	}

	//Mono solo conserva los ServiceKnownType de las operaciones asíncronas: cada operación pasa los suyos al serializador
	public class TiposConocidos : DataContractSerializerOperationBehavior
	{
		private OperationDescription operacion;

		public TiposConocidos(OperationDescription pOperacion) : base(pOperacion)
		{
			operacion = pOperacion;
		}

		public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
		{
			return new DataContractSerializer(type, name, ns, operacion.KnownTypes);
		}

		//Usado por el canal del cliente y por el endpoint del servidor
		public static void Aplica(ServiceEndpoint pEndpoint)
		{
			foreach (OperationDescription operacion in pEndpoint.Contract.Operations)
			{
				operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
				operacion.Behaviors.Add(new TiposConocidos(operacion));
			}
		}
	}
}
