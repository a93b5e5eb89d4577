/*
 * Four server states; every later member is an alias that shares one of those values.
 */
namespace TFTPServer.Foundation.Definitions
{
    public enum TFTPServerStatus
    {
        Run,
        Stop,
        PendingStop,
        Paused,
        Listening = Run,
        Running = Run,
        Stopped = Stop,
        Stopping = PendingStop,
        SoftStopping = PendingStop,
        WaitingForShutdown = PendingStop
    }
}
