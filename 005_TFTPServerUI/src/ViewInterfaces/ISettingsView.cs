namespace TFTPServer.UI.ViewInterfaces
{
    /// <summary>
    /// Settings dialog view that reports validation state.
    /// </summary>
    public interface ISettingsView : IView
    {
        /// <summary>
        /// True if Form has Errors, otherwise false.
        /// </summary>
        bool FormHasErrors { get; }
    }
}
