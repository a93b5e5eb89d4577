using System;
using System.Net;

namespace TFTPServer.Foundation.Definitions
{
    /// <summary>
    /// An address range from which the remote agent accepts commands.
    /// </summary>
    [Serializable]
    public class RemoteAgentIPPermission : IIPPermission, ICloneable, IComparable
    {
        // A new permission starts with an address, which the panel's address converter needs.
        public IPAddress StartAddress { get; set; } = IPAddress.Parse("0.0.0.0");
        public IPAddress EndAddress { get; set; } = IPAddress.Parse("0.0.0.0");

        public object Clone()
        {
            return new RemoteAgentIPPermission { StartAddress = StartAddress, EndAddress = EndAddress };
        }

        /// <summary>
        /// 0 when both permissions hold the same range, else -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as RemoteAgentIPPermission;
            return other != null && Equals(StartAddress, other.StartAddress) && Equals(EndAddress, other.EndAddress) ? 0 : -1;
        }
    }
}
