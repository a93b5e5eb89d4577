/*
 * Delegate type for a callback that receives an update type with untyped data.
 */
namespace TFTPServer.Foundation.Definitions
{
    public delegate void UpdateCallback(RemoteConstants.UpdateType updateType, object data);
}
