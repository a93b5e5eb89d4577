/*
 * Callback type invoked with one SendBlock, matching IUdpSocket.BeginReceive's parameter.
 */
namespace TFTPServer.Foundation.Definitions
{
    public delegate void ReceiveDelegate(SendBlock block);
}
