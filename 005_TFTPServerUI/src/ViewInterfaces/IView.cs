/*
 * Base for the view interfaces, giving each view a name that messages use to address it.
 */
namespace TFTPServer.UI.ViewInterfaces
{
    public interface IView
    {
        string ViewName { get; }
    }
}
