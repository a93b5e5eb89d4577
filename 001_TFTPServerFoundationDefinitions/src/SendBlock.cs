using System.Net;

namespace TFTPServer.Foundation.Definitions
{
    /// <summary>
    /// One datagram with the endpoint it came from or goes to; BlockNumber is the TFTP block it
    /// carries, 0 when it carries none.
    /// </summary>
    public class SendBlock
    {
        public byte[] Data { get; set; }
        public EndPoint EndPoint { get; set; }
        public int BlockNumber { get; set; }
    }
}
