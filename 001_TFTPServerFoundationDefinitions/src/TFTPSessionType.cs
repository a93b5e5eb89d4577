/*
 * Two transfer directions; every other member is an alias, so Send equals Downloading and Receive
 * equals Uploading.
 */
namespace TFTPServer.Foundation.Definitions
{
    public enum TFTPSessionType
    {
        Downloading,
        Uploading,
        Download = Downloading,
        DownloadSession = Downloading,
        Send = Downloading,
        Upload = Uploading,
        UPLOAD = Uploading,
        UploadSession = Uploading,
        Receive = Uploading
    }
}
