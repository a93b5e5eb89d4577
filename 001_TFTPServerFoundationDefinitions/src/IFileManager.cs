/*
 * Contract for opening read and write streams by file name, shaped by a root folder, a dir-text
 * flag, a conflict policy and an upload size limit.
 */
using System.IO;

namespace TFTPServer.Foundation.Definitions
{
    public interface IFileManager
    {
        string RootFolder { get; set; }
        bool EnableDirTxt { get; set; }
        FileNamesConflictResolve ConflictResolvingWay { get; set; }
        int UploadFileSizeLimit { get; set; }
        Stream GetFileStreamForRead(string fileName);
        Stream GetFileStreamForWrite(string fileName);
    }
}
