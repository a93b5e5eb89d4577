/*
 * Three detail levels; Average is an alias that shares Information's value.
 */
namespace TFTPServer.Foundation.Definitions
{
    public enum LoggingDetailsLevel
    {
        Error,
        Information,
        Verbose,
        Average = Information
    }
}
