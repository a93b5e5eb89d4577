/*
 * Editing contract for an IP permission view: begin, cancel, commit, error text.
 */
namespace TFTPServer.UI.ViewInterfaces
{
    public interface IIPPermissionView : IView
    {
        void BeginEdit();

        void CancelEdit();

        bool CommitEdit();

        string ErrorMessage { get; }
    }
}
