/*
 * Nine error codes take the values 0 to 8 in declaration order; every later member is an alias of
 * one of them.
 */
namespace TFTPServer.Foundation.Definitions
{
    public enum TFTPErrorCode
    {
        /// <summary>
        /// Reordering these would shift each numeric value, which currently matches the TFTP error
        /// numbers of RFC 1350 (0 to 7) and RFC 2347 (8).
        /// </summary>
        ErrorUndefined,
        ErrorFileNotFound,
        ErrorAccessViolation,
        ErrorAllocationError,
        ErrorIllegalOperation,
        ErrorUnknownTrnasferId,
        ErrorFileExists,
        ErrorNoSuchUser,
        ErrorTranserTerminated,
        NotDefined = ErrorUndefined,
        Unexpected = ErrorUndefined,
        UNDEFINED_ERROR = ErrorUndefined,
        FileNotFound = ErrorFileNotFound,
        AccessViolation = ErrorAccessViolation,
        DiskFull = ErrorAllocationError,
        DISK_FULL = ErrorAllocationError,
        IllegalOperation = ErrorIllegalOperation,
        UnknownTransferId = ErrorUnknownTrnasferId,
        FileAlreadyExists = ErrorFileExists,
        NoSuchUser = ErrorNoSuchUser,
        Rfc2347OptionNotAccepted = ErrorTranserTerminated,
        OPTION_NEGOTIATION_FAILED = ErrorTranserTerminated
    }
}
