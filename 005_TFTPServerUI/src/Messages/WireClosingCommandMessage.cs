using System.Windows.Input;

namespace TFTPServer.UI.Messages
{
    /// <summary>
    /// This message represents a events on which we catch in View Model and do the cascade wireclosing in the View
    /// </summary>
    /// <remarks>Put the viewname property to allow us to specify where we have to make the closing.</remarks>
    public class WireClosingCommandMessage
    {
        /// <summary>
        /// Private setters keep the message immutable after construction.
        /// </summary>
        public string ViewName { get; private set; }
        public ICommand Command { get; private set; }

        /// <summary>
        /// Both values are stored as given with no null check; ViewName selects which view performs
        /// the closing when the message is received.
        /// </summary>
        public WireClosingCommandMessage(string viewName, ICommand command)
        {
            ViewName = viewName;
            Command = command;
        }

    }
}
