/*
 * Callback contract through which the service pushes log lines, server status, session collection
 * and session state changes, and settings reload requests to clients; every operation is one-way,
 * so the service never waits for a reply.
 */
using System.ServiceModel;


namespace TFTPWindowsService
{
    public interface IClientCallback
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
}
