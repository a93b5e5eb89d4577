/*
 * Event data that pairs a log message with its LogMessageType. WCFLogger creates one for each
 * message it forwards and hands it to the service for sending to a connected client.
 */
using System;
using TFTPServer.Foundation.Definitions;

namespace TFTPWindowsService
{
    public class ServiceLogEventArgs : System.EventArgs
    {
        private string _message;
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        private LogMessageType _logType;
        public LogMessageType LogType
        {
            get { return _logType; }
            set { _logType = value; }
        }

        public ServiceLogEventArgs(string message, LogMessageType logType)
        {
            this._logType = logType;
            this._message = message;
        }               
    }
}
