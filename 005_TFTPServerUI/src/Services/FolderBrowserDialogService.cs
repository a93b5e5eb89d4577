/*
 * Wraps the Windows Forms folder dialog behind IFolderBrowserDialogService and disposes the dialog
 * after each use.
 */
using System.Windows.Forms;

namespace TFTPServer.UI.Services
{
	public class FolderBrowserDialogService : IFolderBrowserDialogService
	{
		public string Description { get; set; }

		public string InitialDirectory { get; set; }

		public string SelectedFolder { get; private set; }

		public bool? ShowDialog()
		{
			using (var dialog = new FolderBrowserDialog { Description = Description, SelectedPath = InitialDirectory })
			{
				var result = dialog.ShowDialog() == DialogResult.OK;
				// After a cancel, SelectedFolder keeps its earlier value.
				if (result)
					SelectedFolder = dialog.SelectedPath;
				return result;
			}
		}
	}
}
