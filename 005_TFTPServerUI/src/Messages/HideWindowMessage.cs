/*
 * Message object carrying a view name, which is fixed at construction because the setter is
 * private.
 */
namespace TFTPServer.UI.Messages
{
	public class HideWindowMessage
	{
		public string ViewName
		{
			get;
			private set;
		}

		public HideWindowMessage(string viewName)
		{
			ViewName = viewName;
		}
	}
}
