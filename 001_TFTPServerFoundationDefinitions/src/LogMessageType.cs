/*
 * Two log message kinds; Information is an alias of Info.
 */
namespace TFTPServer.Foundation.Definitions
{
    public enum LogMessageType
    {
        Info,
        Error,
        Information = Info
    }
}
