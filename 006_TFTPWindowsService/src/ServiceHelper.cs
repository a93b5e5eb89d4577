/*
 * Returns an EventLog bound to this application's fixed source and log name, registering the
 * source under that log whenever it is missing. Each call creates a new EventLog object over the
 * same log.
 */
using System.Diagnostics;

namespace TFTPWindowsService
{
    public static class ServiceHelper
    {
        #region [FIELDS...]
        const string _eventLogSource = "TFTPServerEventLogSource";
        const string _eventLogName = "TFTPServiceEventLog";
        #endregion


        public static EventLog GetEventLog()
        {
            EventLog result = null;

            // Create OR open the event log that this application will write to
            if (!EventLog.SourceExists(_eventLogSource))
            {
                EventLog.CreateEventSource(_eventLogSource, _eventLogName);
            }

            result = new EventLog();
            result.Source = _eventLogSource;
            result.Log = _eventLogName;

            return result;
        }
    }
}
