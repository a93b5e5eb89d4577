using System;

namespace TFTPServer.Foundation.Definitions
{
    /// <summary>
    /// A file operation that failed, with the TFTP error code that is sent to the client.
    /// </summary>
    [Serializable]
    public class FileManagerException : Exception
    {
        public FileManagerException(TFTPErrorCode errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }

        public FileManagerException(TFTPErrorCode errorCode, string message, Exception innerException)
            : base(message, innerException)
        {
            ErrorCode = errorCode;
        }

        public TFTPErrorCode ErrorCode { get; private set; }
    }
}
