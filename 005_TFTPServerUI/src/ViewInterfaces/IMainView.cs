/*
 * Window operations MainViewModel calls: refresh the log, show the browser or image, check
 * content.
 */
namespace TFTPServer.UI.ViewInterfaces
{
    public interface IMainView : IView
    {
        void UpdateLogView();

        void ShowBrowser();

        void ShowImage();

        bool CheckContent();
    }
}
