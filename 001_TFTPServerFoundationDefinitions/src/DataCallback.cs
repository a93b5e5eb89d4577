/*
 * Delegate type for a callback that receives a remote command with untyped data.
 */
namespace TFTPServer.Foundation.Definitions
{
    public delegate void DataCallback(RemoteConstants.RemoteCommands command, object data);
}
