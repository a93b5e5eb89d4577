namespace TFTPServer.Foundation.Definitions
{
    /// <summary>
    /// Order follows the standard TFTP error numbers, so a cast to int gives the code sent on the
    /// wire.
    /// </summary>
    public enum TFTPErrorCode
    {
        ErrorUndefined,
        ErrorFileNotFound,
        ErrorAccessViolation,
        ErrorAllocationError,
        ErrorIllegalOperation,
        ErrorUnknownTrnasferId,
        ErrorFileExists,
        ErrorNoSuchUser,
        ErrorTranserTerminated
    }
}
