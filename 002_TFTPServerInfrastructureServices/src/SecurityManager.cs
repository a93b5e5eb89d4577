namespace TFTPServer.InfrastructureServices
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;

    using TFTPServer.Foundation.Definitions;

    ///<summary>
    ///Security Manager
    ///</summary>
    public class SecurityManager : ISecurityManager
    {
        ///<summary>
        ///Gets or sets the global permissions.
        ///</summary>
        ///<value>The global permissions.</value>

        public FileTransferPermissions GlobalPermissions { private get; set; }

        ///<summary>
        ///Gets or sets the IP permissions.
        ///</summary>
        ///<value>The IP permissions.</value>

        public ICollection<IPPermission> IPPermissions { private get; set; }

        ///<summary>
        ///Initializes a new instance of the <see cref="SecurityManager"/> class.
        ///</summary>

        public SecurityManager()
        {
            // Starts empty so the permission checks can enumerate it before any ranges are
            // assigned; with no ranges every address falls back to the global setting.
            this.IPPermissions = new List<IPPermission>();
        }

        ///<summary>
        ///Determines whether this instance can download the specified address.
        ///</summary>
        ///<param name="address">The address.</param>
        ///<returns>
        ///    <c>true</c> if this instance can download the specified address; otherwise, <c>false</c>.
        ///</returns>

        public bool CanDownload(IPAddress address)
        {
            // Deferred query: it is enumerated twice below, once by Count and once by Aggregate,
            // so the range test runs twice per permission.
            var ipPermissions = IPPermissions.Where(p => DoesAddressBelongToRange(address, p));

            if (ipPermissions.Count() == 0)
            {
                // Any global value other than None allows downloads, so a setting that allows only
                // uploads still lets unmatched addresses download.
                return this.GlobalPermissions != FileTransferPermissions.None;
            }
            
            // Matching ranges are OR-ed: one matching range that allows downloads wins over any
            // number that deny them.
            return ipPermissions.Aggregate(false, (current, ipPermission) => current || ipPermission.IsDownloadsAllowed);
        }

        ///<summary>
        ///Determines whether this instance can upload the specified address.
        ///</summary>
        ///<param name="address">The address.</param>
        ///<returns>
        ///    <c>true</c> if this instance can upload the specified address; otherwise, <c>false</c>.
        ///</returns>

        public bool CanUpload(IPAddress address)
        {
            var ipPermissions = IPPermissions.Where(p => DoesAddressBelongToRange(address, p));

            if (ipPermissions.Count() == 0)
            {
                // Unlike downloads, uploads need the global value to be exactly Uploads; any other
                // value denies addresses that match no range.
                return GlobalPermissions == FileTransferPermissions.Uploads;
            }

            // Same OR rule as downloads: one matching range that allows uploads is enough.
            return ipPermissions.Aggregate(false, (current, ipPermission) => current || ipPermission.IsUploadsAllowed);
        }

        /// <summary>
        /// Determines whether the specified Ip address belongs to IP range of specified permission.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <param name="permission">The permission.</param>
        /// <returns>
        /// 	<c>true</c> if the specified Ip address belongs to IP range; otherwise, <c>false</c>.
        /// </returns>
        private static bool DoesAddressBelongToRange(IPAddress address, IPPermission permission)
        {
            // Both ends are inclusive, so a range whose start equals its end matches exactly one
            // address.
            return IPAddressCompare(permission.StartAddress, address) <= 0
                   && IPAddressCompare(address, permission.EndAddress) <= 0;
        }

        /// <summary>
        /// Compare IP addresses.
        /// </summary>
        /// <param name="x">The X.</param>
        /// <param name="y">The Y.</param>
        /// <returns></returns>
        private static int IPAddressCompare(IPAddress x, IPAddress y)
        {
            int result = 0; // x == y
            byte[] xArray = x.GetAddressBytes();
            byte[] yArray = y.GetAddressBytes();

            // An IPv4 address gives 4 bytes and an IPv6 address 16, so every IPv4 address sorts
            // below every IPv6 one (4 - 16 = -12); mixed-family ranges are not compared by value.
            if (xArray.Length != yArray.Length)
            {
                result = xArray.Length - yArray.Length;
            }
            else
            {
                for (int i = 0; i < xArray.Length; i++)
                {
                    if (xArray[i] != yArray[i])
                    {
                        result = xArray[i] - yArray[i];
                        break;
                    }
                }
            }

            return result;
        }
    }
}
