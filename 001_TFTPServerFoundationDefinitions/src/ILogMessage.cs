/*
 * Read-only contract for one log entry: its type, text and time.
 */
using System;

namespace TFTPServer.Foundation.Definitions
{
    public interface ILogMessage
    {
        LogMessageType Type { get; }

        string Message { get; }

        DateTime Time { get; }
    }
}
