using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Makes the client channel of contract T to the service valueB on the server valueA (host or
    /// host:port). The contract requires a session, which NetTcpBinding carries.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
            KnownTypesBehavior.Apply(factory.Endpoint.Contract);
            try
            {
                Channel = factory.CreateChannel();
            }
            catch (SocketException e)
            {
                // Mono connects while it creates a session channel. As with a channel that failed
                // to open, this one is faulted and every call throws the connection error.
                Channel = (T)new FaultedChannel(new EndpointNotFoundException(e.Message, e)).GetTransparentProxy();
            }
        }

        private class FaultedChannel : RealProxy, IRemotingTypeInfo
        {
            private readonly Exception error;

            public FaultedChannel(Exception error) : base(typeof(T))
            {
                this.error = error;
            }

            public string TypeName { get; set; }

            public bool CanCastTo(Type fromType, object o)
            {
                return fromType == typeof(IClientChannel) || fromType.IsAssignableFrom(typeof(T));
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                if (call.MethodName == "get_State") { return new ReturnMessage(CommunicationState.Faulted, null, 0, null, call); }
                if (call.MethodName == "Abort") { return new ReturnMessage(null, null, 0, null, call); }
                return new ReturnMessage(error, call);
            }
        }
    }

    /// <summary>
    /// Mono's serializer leaves out the ServiceKnownType types of an operation that is not
    /// asynchronous; this behaviour hands them on, so that object[] travels where the contract says.
    /// </summary>
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operation;

        private KnownTypesBehavior(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        public static void Apply(ContractDescription contract)
        {
            foreach (OperationDescription operation in contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesBehavior(operation));
            }
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, operation.KnownTypes);
        }
    }
}
