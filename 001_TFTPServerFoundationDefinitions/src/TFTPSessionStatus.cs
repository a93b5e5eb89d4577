namespace TFTPServer.Foundation.Definitions
{
    /// <summary>
    /// Completed, Canceled, Error and TimeOut are final states.
    /// </summary>
    public enum TFTPSessionStatus
    {
        NotStarted,  // Session is constructed, but Start method wasn't called yet.
        Processing,  // Start method is called.
        Completed,   // Start method finished without an error.
        Canceled,    // Cancel method was called while in Processing status.
        Error,       // Abnromal termination of the TFTP loop.
        TimeOut,     // Time allowed for file transfer was expired.
        Instantiated = NotStarted,
        Process = Processing,
        PROCESSING = Processing,
        Active = Processing,
        Success = Completed,
        SUCCESSFULL = Completed,
        Terminated = Completed,
        Cancelled = Canceled,
        CANCELED = Canceled,
        Failt = Error
    }
}
