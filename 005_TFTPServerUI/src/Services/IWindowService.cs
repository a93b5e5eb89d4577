using TFTPServer.UI.ViewInterfaces;

namespace TFTPServer.UI.Services
{
	public interface IWindowService
	{
		/// <summary>
		/// Shows the view in a modal window until a CloseWindowMessage for its ViewName closes it,
		/// and returns that message's result.
		/// </summary>
		bool? ShowDialog(string caption, IView view);
	}
}
