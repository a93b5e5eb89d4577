using System;
using System.Net;

namespace TFTPServer.Foundation.Definitions
{
    /// <summary>
    /// Transfer rights for the addresses from StartAddress to EndAddress.
    /// </summary>
    [Serializable]
    public class IPPermission : IIPPermission, ICloneable, IComparable
    {
        public IPPermission()
        {
        }

        public IPPermission(IPPermission permission)
        {
            StartAddress = permission.StartAddress;
            EndAddress = permission.EndAddress;
            IsDownloadsAllowed = permission.IsDownloadsAllowed;
            IsUploadsAllowed = permission.IsUploadsAllowed;
        }

        // A new permission starts with an address, which the panel's address converter needs.
        public IPAddress StartAddress { get; set; } = IPAddress.Parse("0.0.0.0");
        public IPAddress EndAddress { get; set; } = IPAddress.Parse("0.0.0.0");
        public bool IsDownloadsAllowed { get; set; }
        public bool IsUploadsAllowed { get; set; }

        public object Clone()
        {
            return new IPPermission(this);
        }

        /// <summary>
        /// 0 when both permissions hold the same range and rights, else -1.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as IPPermission;
            return other != null && Equals(StartAddress, other.StartAddress) && Equals(EndAddress, other.EndAddress)
                   && IsDownloadsAllowed == other.IsDownloadsAllowed && IsUploadsAllowed == other.IsUploadsAllowed
                       ? 0
                       : -1;
        }
    }
}
