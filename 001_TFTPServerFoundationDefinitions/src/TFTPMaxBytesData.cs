namespace TFTPServer.Foundation.Definitions
{
    public static class TFTPMaxBytesData
    {
        /// <summary>
        /// Largest value of one byte; two bytes on the wire are read as (BYTE_MAXIMUM + 1) * high + low.
        /// </summary>
        public const int BYTE_MAXIMUM = 255;
    }
}
