using System.Collections.ObjectModel;

namespace TFTPServer.Foundation.Definitions
{
    /// <summary>
    /// Messages is an ObservableCollection bound to the interface, so entries should be added on
    /// the thread that owns the view.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Something just notifies about its happenings.
        /// </summary>
        /// <param name="message">Message that will be logged.</param>
        void AddInformation(string message);

        /// <summary>
        /// Something goes wrong, we need to say about it.
        /// </summary>
        /// <param name="message">Message that will be logged.</param>
        void AddError(string message);

        /// <summary>
        /// Adds log entry in the list and, if it is turned on, write to file.
        /// </summary>
        /// <param name="entry">New log entry.</param>
        void AddEntry(ILogMessage entry);

        /// <summary>
        /// Begins writing entries to LogFileName; set the file name before calling this.
        /// </summary>
        void StartSaveToFile();

        void EndSaveToFile();

        /// <summary>
        /// Path to the file where all logs should be stored if it is turned on.
        /// </summary>
        string LogFileName { get; set; }

        /// <summary>
        /// True between StartSaveToFile and EndSaveToFile.
        /// </summary>
        bool IsSaveToFile { get; }

        /// <summary>
        /// True if only errors need to be shown.
        /// </summary>
        bool IsErrorShown { set; }

        /// <summary>
        /// True if only information need to be shown.
        /// </summary>
        bool IsInformationShown { set; }

        /// <summary>
        /// Messages collection.
        /// </summary>
        ObservableCollection<ILogMessage> Messages { get; }
    }
}
