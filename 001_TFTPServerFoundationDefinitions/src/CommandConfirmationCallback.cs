/*
 * Delegate type for a callback that receives one remote command value.
 */
namespace TFTPServer.Foundation.Definitions
{
    public delegate void CommandConfirmationCallback(RemoteConstants.RemoteCommands command);
}
