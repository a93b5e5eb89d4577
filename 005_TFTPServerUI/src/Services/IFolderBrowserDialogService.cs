namespace TFTPServer.UI.Services
{
	public interface IFolderBrowserDialogService
	{
		string Description { get; set; }

		string InitialDirectory { get; set; }

		string SelectedFolder { get; }

		/// <summary>True when a folder was chosen.</summary>
		bool? ShowDialog();
	}
}
