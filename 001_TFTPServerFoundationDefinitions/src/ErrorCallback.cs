/*
 * Delegate type for a callback that receives an error code and a remote command.
 */
namespace TFTPServer.Foundation.Definitions
{
    public delegate void ErrorCallback(RemoteConstants.ErrorCodes errorCode, RemoteConstants.RemoteCommands commands);
}
