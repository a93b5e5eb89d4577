/*
 * Contract for an address range given by start and end IP addresses.
 */
using System.Net;

namespace TFTPServer.Foundation.Definitions
{
    public interface IIPPermission
    {
        IPAddress StartAddress { get; set; }
        IPAddress EndAddress { get; set; }
    }
}
