/*
 * Base class that owns one UDP socket, created by the injected factory, through which a subclass
 * both sends and receives byte blocks. BeginReceive creates the socket from Interface and Port and
 * routes each incoming block to the abstract ReceiveData. StopReceive closes the socket, and
 * SendData wraps bytes in a SendBlock. Interface and Port must be set before BeginReceive, because
 * they are read only there.
 */
using System.Net;
using TFTPServer.Foundation.Definitions;

namespace TFTPServer.RemoteAgent
{
    public abstract class RemoteSender
    {
        #region Delegates

        protected abstract void ReceiveData(SendBlock block);

        #endregion

        #region Fields

        protected readonly object _locker = new object();
        private const int DefaultInterfacePort = 70;
        private IUdpSocket _udpSocket;
        private readonly IUdpSocketFactory _udpSocketFactory;

        #endregion

        protected RemoteSender(IUdpSocketFactory udpSocketFactory)
        {
            _udpSocketFactory = udpSocketFactory;

            //will be changed during constructing
            Interface = IPAddress.Any;
            Port = DefaultInterfacePort;
        }

        protected abstract void LogInformation(string message, params object[] args);
        protected abstract void LogError(string message, params object[] args);

        /// <summary>
        /// Any previous socket is stopped first, so at most one socket is held. A change to
        /// Interface or Port takes effect only on the next call.
        /// </summary>
        protected void BeginReceive()
        {
            if (_udpSocket != null)
            {
                _udpSocket.Stop();
            }

            var remote = new IPEndPoint(Interface, Port);

            _udpSocket = _udpSocketFactory.GetNewSocket(remote, null);

            _udpSocket.BeginReceive(ReceiveData);
        }

        protected void StopReceive()
        {
            if (_udpSocket != null)
            {
                _udpSocket.Stop();
                _udpSocket = null;
            }
        }

        public int Port { get; set; }
        public IPAddress Interface { get; set; }
        public int Timeout { get; set; }
        public int Retrasmit { get; set; }

        /// <summary>
        /// Sends nothing when no socket is open. Every block goes out with block number 0.
        /// </summary>
        protected void SendData(EndPoint remote, byte[] data)
        {
            if (_udpSocket != null)
            {
                var sendBlock = new SendBlock
                {
                    BlockNumber = 0,
                    Data = data,
                    EndPoint = remote
                };
                _udpSocket.Send(sendBlock);
            }
        }
    }
}
