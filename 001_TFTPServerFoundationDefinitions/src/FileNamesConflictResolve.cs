/*
 * Defines three ways to handle file-name conflicts; every later member is an alias that shares one
 * of those three values.
 */
namespace TFTPServer.Foundation.Definitions
{
    public enum FileNamesConflictResolve
    {
        OverwriteFile,
        RenameFile,
        SendError,
        RenameOld = OverwriteFile,
        Rename = RenameFile,
        OverwriteWith = RenameFile,
        OverwriteCurrent = SendError
    }
}
