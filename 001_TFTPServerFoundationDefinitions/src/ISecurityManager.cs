/*
 * Contract that accepts write-only global and per-IP permissions and answers whether a given
 * address may download or upload.
 */
using System.Collections.Generic;
using System.Net;

namespace TFTPServer.Foundation.Definitions
{
    public interface ISecurityManager
    {
        FileTransferPermissions GlobalPermissions { set; }
        ICollection<IPPermission> IPPermissions { set; }
        bool CanDownload(IPAddress address);
        bool CanUpload(IPAddress address);
    }
}
