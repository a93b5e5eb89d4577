/*
 * Declares the client side of the duplex WCF link between the panel and the Windows service. The
 * client calls RegisterToListen through WCFServiceClient. From then on, the service pushes log
 * lines, status, session changes and reload requests to the callback object held by the client's
 * InstanceContext. The wrapper classes carry session data across the channel; their data contract
 * namespace must equal the service's, or the members are not read.
 */
using System;
using System.Net;
using System.Runtime.Serialization;
using System.ServiceModel;
using TFTPServer.Foundation.Definitions;

namespace TFTPServer.InfrastructureServices.TFTPServiceReference
{
    /// <summary>
    /// Client end of the service's WCF channel. Contract and data contract names match
    /// IWCFService, IClientCallback and the wrappers of TFTPWindowsService, so messages match.
    /// </summary>
    [ServiceContract(Name = "IWCFService", Namespace = "http://tempuri.org/", ConfigurationName = "TFTPServiceReference.IWCFService", CallbackContract = typeof(IWCFServiceCallback))]
    public interface IWCFService
    {
        /// <summary>
        /// One-way: the call returns without waiting for the service.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void RegisterToListen();
    }

    /// <summary>
    /// Implemented by the panel; every callback is one-way, so the service does not wait on the
    /// panel.
    /// </summary>
    public interface IWCFServiceCallback
    {
        [OperationContract(IsOneWay = true)]
        void SendLogEvent(string eventLog);

        [OperationContract(IsOneWay = true)]
        void SendServerStausChanged(string serverStatus);

        [OperationContract(IsOneWay = true)]
        void SendSessionsCollectionChanged(NotifyCollectionChangedEventArgsWCFWrapper objToSend);

        [OperationContract(IsOneWay = true)]
        void SendSessionStateChanged(TFTPSessionWCFWrapper session);

        [OperationContract(IsOneWay = true)]
        void SendReloadSettings();
    }

    /// <summary>
    /// The base constructor that takes only the callback instance reads its endpoint from the
    /// configuration entry named by the contract's ConfigurationName.
    /// </summary>
    public class WCFServiceClient : DuplexClientBase<IWCFService>, IWCFService
    {
        public WCFServiceClient(InstanceContext callbackInstance)
            : base(callbackInstance)
        {
        }

        public void RegisterToListen()
        {
            Channel.RegisterToListen();
        }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/TFTPWindowsService")]
    public class TFTPSessionWCFWrapper
    {
        [DataMember]
        public IPAddress IpAddress { get; set; }

        [DataMember]
        public int PortNumber { get; set; }

        [DataMember]
        public TFTPSessionStatus Status { get; set; }

        [DataMember]
        public TFTPSessionType SessionType { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public long Processed { get; set; }

        [DataMember]
        public long FileSize { get; set; }

        /// <summary>
        /// Nullable, so a time that is not yet set crosses the channel as null.
        /// </summary>
        [DataMember]
        public DateTime? StartedTime { get; set; }

        [DataMember]
        public DateTime? FinishedTime { get; set; }
    }

    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/TFTPWindowsService")]
    public class NotifyCollectionChangedEventArgsWCFWrapper
    {
        /// <summary>
        /// The change kind travels as text.
        /// </summary>
        [DataMember]
        public string Action { get; set; }

        [DataMember]
        public TFTPSessionWCFWrapper[] NewItems { get; set; }

        [DataMember]
        public TFTPSessionWCFWrapper[] OldItems { get; set; }
    }
}
