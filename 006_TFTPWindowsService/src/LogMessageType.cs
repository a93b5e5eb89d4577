/*
 * Severity levels that choose between the logger's error and information entries.
 */
namespace TFTPWindowsService
{
    public enum LogMessageType
    {
        Error,
        Info,
    }
}
