/*
 * Defines three transfer permission levels; AllowUploadDownload and Uploads are both equal to
 * DownloadsAndUploads.
 */
namespace TFTPServer.Foundation.Definitions
{
    public enum FileTransferPermissions
    {
        DownloadsOnly,
        DownloadsAndUploads,
        None,
        AllowUploadDownload = DownloadsAndUploads,
        Uploads = DownloadsAndUploads
    }
}
