/*
 * Drives a TFTP server over loopback UDP from one socket bound to an ephemeral port. Get sends a
 * read request, applies an optional OACK, and collects in-order data blocks while acknowledging
 * them; it also records the most data packets received between acks. Put sends a write request and
 * then 512-byte blocks, each sent after a reply is received. An ERROR packet stops either transfer
 * and leaves its code in ErrorCode. Only the request goes to the configured port; later packets go
 * to whichever endpoint last replied.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace TFTPServer.Tests
{
    /// <summary>
    /// A minimal TFTP client (RFC 1350 with the blksize, tsize and timeout options) for the tests.
    /// </summary>
    public class TftpClient : IDisposable
    {
        private readonly UdpClient _udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        private readonly int _port;

        public TftpClient(int port)
        {
            _port = port;
            // With a 5 s receive timeout, Receive throws a SocketException instead of blocking
            // forever when the server goes silent.
            _udp.Client.ReceiveTimeout = 5000;
        }

        public Dictionary<string, string> Oack { get; private set; }
        /// <summary>
        /// This stays -1 until an ERROR packet arrives and is not reset between transfers.
        /// </summary>
        public int ErrorCode { get; private set; } = -1;
        public int MaxDataPerAck { get; private set; }

        public static byte[] Request(int opcode, string file, params string[] options)
        {
            // Options are alternating name and value strings, for example "blksize", "1024", and
            // each string is followed by a zero byte.
            var parts = new[] { file, "octet" }.Concat(options);
            var bytes = new List<byte> { 0, (byte)opcode };
            foreach (var p in parts) { bytes.AddRange(Encoding.ASCII.GetBytes(p)); bytes.Add(0); }
            return bytes.ToArray();
        }

        public byte[] Receive(out IPEndPoint from)
        {
            from = new IPEndPoint(IPAddress.Any, 0);
            return _udp.Receive(ref from);
        }

        public void Send(byte[] data, IPEndPoint to) { _udp.Send(data, data.Length, to); }

        private static byte[] Ack(int block) { return new byte[] { 0, 4, (byte)(block >> 8), (byte)block }; }

        private bool IsError(byte[] packet)
        {
            if (packet[1] != 5) return false;
            // ERROR packets carry their code big-endian in bytes 2 and 3.
            ErrorCode = packet[2] * 256 + packet[3];
            return true;
        }

        private static Dictionary<string, string> ParseOack(byte[] packet)
        {
            var items = Encoding.ASCII.GetString(packet, 2, packet.Length - 2).Split('\0');
            var result = new Dictionary<string, string>();
            // The trailing zero byte leaves an empty last item, and the i + 1 bound drops any name
            // without a value.
            for (int i = 0; i + 1 < items.Length; i += 2) result[items[i]] = items[i + 1];
            return result;
        }

        /// <summary>Reads a file; null when the server answers with an ERROR packet.</summary>
        public byte[] Get(string file, params string[] options)
        {
            Send(Request(1, file, options), new IPEndPoint(IPAddress.Loopback, _port));
            var result = new MemoryStream();
            int expected = 1, blockSize = 512, sinceAck = 0;
            while (true)
            {
                IPEndPoint server;
                var packet = Receive(out server);
                if (IsError(packet)) return null;
                if (packet[1] == 6)
                {
                    Oack = ParseOack(packet);
                    // The accepted blksize replaces the default 512, and it decides which packet
                    // counts as the short final one.
                    if (Oack.ContainsKey("blksize")) blockSize = int.Parse(Oack["blksize"]);
                    // ACK of block 0 confirms the OACK so the server starts sending block 1.
                    Send(Ack(0), server);
                    continue;
                }
                int block = packet[2] * 256 + packet[3];
                // Block numbers wrap at 65535, so the counter is compared modulo 65536, and
                // duplicate or out-of-order blocks are dropped without an ack.
                if (block != (expected & 0xFFFF)) continue;
                result.Write(packet, 4, packet.Length - 4);
                expected++;
                MaxDataPerAck = Math.Max(MaxDataPerAck, ++sinceAck);
                // Poll takes microseconds, so the ack is held back while another datagram arrives
                // within 2 ms. Only the block before a pause, or the final block, gets
                // acknowledged.
                if (!_udp.Client.Poll(2000, SelectMode.SelectRead) || packet.Length - 4 < blockSize)
                {
                    Send(Ack(block), server);
                    sinceAck = 0;
                }
                // A block shorter than blockSize ends the read; a 1024-byte file at 512 arrives as
                // blocks of 512, 512 and 0 bytes.
                if (packet.Length - 4 < blockSize) return result.ToArray();
            }
        }

        /// <summary>Writes a file; false when the server answers with an ERROR packet.</summary>
        public bool Put(string file, byte[] data, params string[] options)
        {
            Send(Request(2, file, options), new IPEndPoint(IPAddress.Loopback, _port));
            IPEndPoint server;
            var packet = Receive(out server);
            // Apart from the error check, the first reply is not examined; its sender becomes the
            // destination for the data blocks.
            if (IsError(packet)) return false;
            for (int block = 1, offset = 0; ; block++, offset += 512)
            {
                // When the data length is a multiple of 512, the last pass has length 0; for 1024
                // bytes, block 3 is empty and ends the write.
                int length = Math.Min(512, data.Length - offset);
                var datagram = new byte[] { 0, 3, (byte)(block >> 8), (byte)block }.Concat(data.Skip(offset).Take(length)).ToArray();
                Send(datagram, server);
                // The reply's block number is not checked, so any packet other than an ERROR
                // counts as the acknowledgement.
                packet = Receive(out server);
                if (IsError(packet)) return false;
                if (length < 512) return true;
            }
        }

        public void Dispose() { _udp.Close(); }
    }
}
