using System.Windows.Controls;

namespace TFTPServer.UI
{
	/// <summary>
	/// The contract of a tool that a host shell loads: Start returns the view the host shows.
	/// </summary>
	public interface ITool
	{
		UserControl Start();

		string ToolName { get; set; }
	}
}
