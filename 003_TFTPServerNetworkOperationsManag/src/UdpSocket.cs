/*
 * Wraps a UdpClient bound to a local endpoint with a synchronous send and a self-rearming
 * asynchronous receive loop. BeginReceive(callback) stores the callback and starts the loop. Each
 * completed receive becomes a SendBlock holding the datagram and its sender, is passed to the
 * callback, and then the receive is re-armed. If arming fails with a SocketException, the client
 * is closed and rebuilt on the same local endpoint. Stop, Dispose and the finalizer set _isStopped
 * and close the client once, which ends the loop.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using TFTPServer.Foundation.Definitions;

namespace TFTPServer.NetworkOperationsManager
{
	internal class UdpSocket : IDisposable, IUdpSocket
	{
		private const int MaxBufferSize = 65536;
		private readonly object _locker = new object();
		private UdpClient _client;
		private IPEndPoint _localEndPoint;
		private IPEndPoint _remoteEndPoint;
		private ReceiveDelegate _callBack;
		private bool _isStopped;

		public UdpSocket(IPEndPoint local, IPEndPoint remote = null)
		{
			// A null local endpoint binds to any address on port 0, so the operating system picks
			// the port.
			_localEndPoint = local ?? new IPEndPoint(IPAddress.Any, 0);
			_remoteEndPoint = remote ?? new IPEndPoint(IPAddress.Any, 0);
			_client = new UdpClient(_localEndPoint);
		}

		public UdpSocket() : this(null, null)
		{
		}

		public void Stop()
		{
			lock (_locker)
			{
				if (_isStopped) return;
				_isStopped = true;
				if (_client != null) _client.Close();
			}
		}

		public void Send(SendBlock block)
		{
			try
			{
				if (_isStopped) return;
				var sendBuffer = block.Data;
				_client.Send(sendBuffer, sendBuffer.Length, (IPEndPoint)(object)block.EndPoint);
			}
			catch (Exception ex)
			{
				// Failures, such as sending on a client that Stop has closed, are traced rather
				// than thrown.
				Trace.TraceError("Unexpected error in sending: {0}", ex.Message);
			}
		}

		public void BeginReceive(ReceiveDelegate callback)
		{
			_callBack = callback;
			BeginReceive();
		}

		private void BeginReceive()
		{
			if (_isStopped)
				return;
			try
			{
				_client.BeginReceive(ReceiveDone, null);
			}
			catch (SocketException ex)
			{
				try
				{
					Trace.TraceError("Socket exception in UDP:{0} {1} {2}", ex.Message, ex.SocketErrorCode, ex.ErrorCode);
					// Under Stop's lock, so a socket rebuilt here is not left open after Stop.
					lock (_locker)
					{
						if (_isStopped)
							return;
						_client.Close();
						_client = new UdpClient(_localEndPoint);
						_client.BeginReceive(ReceiveDone, null);
					}
				}
				catch (Exception e)
				{
					Trace.TraceError("Unhandled exception in UDP socket... {0}", e.Message);
				}
			}
		}

		private void ReceiveDone(IAsyncResult ar)
		{
			try
			{
				if (_isStopped)
					return;
				// _remoteEndPoint only seeds the ref argument, and EndReceive replaces it with the
				// datagram's actual sender.
				var sender = _remoteEndPoint;
				var block = new SendBlock
				{
					Data = _client.EndReceive(ar, ref sender),
					EndPoint = sender,
					BlockNumber = 0
				};
				_callBack(block);
			}
			catch (Exception ex)
			{
				Trace.TraceError(ex.Message);
			}
			finally
			{
				// This runs even when EndReceive or the callback throws, so one bad datagram does
				// not end the loop.
				BeginReceive();
			}
		}


		~UdpSocket()
		{
			Dispose();
		}

		public void Dispose()
		{
			Stop();
			GC.SuppressFinalize(this);
		}
	}
}
