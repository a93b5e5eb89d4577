namespace TFTPServer.UI.Services
{
	/// <summary>
	/// Asks the user; each method is true on OK or Yes.
	/// </summary>
	public interface IMessageBoxService
	{
		bool ShowInformationOk(string text);

		bool ShowOkCancel(string text);

		bool ShowYesNo(string text);

		/// <summary>
		/// False when cancelled; else true, with terminateNow true for ending the transfers at
		/// once and false for letting them finish.
		/// </summary>
		bool ShowSoftStop(string caption, out bool terminateNow);
	}
}
