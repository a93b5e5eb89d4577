/*
 * Service contract whose single one-way call subscribes the calling client to IClientCallback
 * notifications.
 */
using System.ServiceModel;


namespace TFTPWindowsService
{
    [ServiceContract(CallbackContract = typeof(IClientCallback))]
    public interface IWCFService
    {
        [OperationContract(IsOneWay = true)]
        void RegisterToListen();
    }
}
