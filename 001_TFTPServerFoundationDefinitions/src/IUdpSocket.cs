/*
 * UDP socket contract: callback-driven receive, block send, and stop.
 */
namespace TFTPServer.Foundation.Definitions
{
    public interface IUdpSocket
    {
        void BeginReceive(ReceiveDelegate callback);
        void Send(SendBlock block);
        void Stop();
    }
}
