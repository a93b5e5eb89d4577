namespace TFTPServer.InfrastructureServices
{
    using System;

    using TFTPServer.Foundation.Definitions;

    ///<summary>
    /// Log entry
    ///</summary>
    public class LogMessage : ILogMessage
    {
        public LogMessage(LogMessageType type, string message)
        {
            this.Type = type;
            this.Message = message;
            this.Time = DateTime.Now;
        }

        public LogMessageType Type { get; private set; }

        public string Message { get; private set; }

        public DateTime Time { get; private set; }

        /// <summary>
        /// The line shown in the log file and the panel, e.g. "2024-05-01 10:00:00 Error: text".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}: {2}", this.Time, this.Type == LogMessageType.Error ? "Error" : "Info", this.Message);
        }
    }
}
