/*
 * Creates UdpSocket instances for IUdpSocketFactory, either with default construction or from a
 * local endpoint and an optional remote one.
 */
using TFTPServer.Foundation.Definitions;
using System.Net;

namespace TFTPServer.NetworkOperationsManager
{
    public class UdpSocketFactory : IUdpSocketFactory
    {
        public IUdpSocket GetNewSocket()
        {
            return new UdpSocket();
        }
        public IUdpSocket GetNewSocket(IPEndPoint local, IPEndPoint remote = null)
        {
            return new UdpSocket(local, remote);
        }
    }
}
