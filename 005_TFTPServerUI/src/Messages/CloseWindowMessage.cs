/*
 * Immutable message naming a view and the dialog result it should close with, both fixed by the
 * constructor.
 */
namespace TFTPServer.UI.Messages
{
    public sealed class CloseWindowMessage
    {
        public string ViewName { get; private set; }
        public bool DialogResult { get; private set; }

        public CloseWindowMessage(string viewName, bool result)
        {
            ViewName = viewName;
            DialogResult = result;
        }
    }
}
