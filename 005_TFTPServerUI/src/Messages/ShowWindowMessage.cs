/*
 * Carries only the name of the view to be shown.
 */
namespace TFTPServer.UI.Messages
{
	public class ShowWindowMessage
	{
		public string ViewName { get; private set; }
		public ShowWindowMessage(string viewName)
		{
			ViewName = viewName;
		}
	}
}
