/*
 * Editing contract for a remote agent permission view: begin, cancel, commit, error text.
 */
namespace TFTPServer.UI.ViewInterfaces
{
    public interface IRemoteAgentPermissionView : IView
    {
        void BeginEdit();

        void CancelEdit();

        bool CommitEdit();

        string ErrorMessage { get; }
    }
}
