/*
 * Creates sockets either with no arguments or for a local endpoint and an optional remote one.
 */
using System.Net;

namespace TFTPServer.Foundation.Definitions
{
    public interface IUdpSocketFactory
    {
        IUdpSocket GetNewSocket();
        IUdpSocket GetNewSocket(IPEndPoint local, IPEndPoint remote = null);
    }
}
