/*
 * Wraps a client callback so the service can push log entries, server status, session collection
 * changes, session state changes and a settings-reload notice to a connected client. The
 * constructor registers an event log source if it is missing and stores the callback, and each
 * Send method forwards one call to it. Aborted-channel exceptions are rethrown as new
 * CommunicationObjectAbortedException instances and keep that type. Any other failure is written
 * to the event log and rethrown wrapped in a general Exception with a formatted message.
 */
using System;
using System.ServiceModel;
using Unity;
using System.Diagnostics;



namespace TFTPWindowsService
{
    /// <summary>
    /// Represents class to working with callback
    /// </summary>
    public class ClientCallback
    {
        /// <summary>
        /// Callback given to the constructor; every Send method calls through it.
        /// </summary>
        private IClientCallback _callback;

        /// <summary>
        /// Event log that records failures other than aborted channels, bound to the source and log
        /// name passed to the constructor.
        /// </summary>
        private EventLog eventLog;

        #region CONSTRUCTORS
        public ClientCallback(string eventLogSource, string eventLogName, IClientCallback callback)
        {
            // Registers the source under the named log on first use, so the WriteEntry calls below
            // have a registered source to write to.
            if (!EventLog.SourceExists(eventLogSource))
            {
                EventLog.CreateEventSource(eventLogSource, eventLogName);
            }

            eventLog = new EventLog();
            eventLog.Source = eventLogSource;
            eventLog.Log = eventLogName;

            try
            {
                this._callback = callback;
            }
            catch (Exception exc)
            {
                string message = string.Format(Properties.Resources.ClientCallback_ClientCallback_Exception_occured_in_ClientCallback_constructor___0_, exc.Message);
                eventLog.WriteEntry(message);
                throw new Exception(message, exc);
            }
        }
        #endregion

        #region MEMBERS
        /// <summary>
        /// Unlike the other Send methods, this one does nothing when no callback was given. Like
        /// SendSessionStateChanged, it formats exc.ToString(), so its event log entry includes the
        /// stack trace, while the other methods log only exc.Message.
        /// </summary>
        public void SendLogEvent(string logEntry)
        {
            try
            {
                if (_callback != null)
                {
                    _callback.SendLogEvent(logEntry);
                }
            }
            catch (CommunicationObjectAbortedException obExc)
            {
                // This handler must stay above the general catch, or an aborted channel would be
                // logged and wrapped like any other error. It throws a fresh exception that
                // carries only the original message.
                throw new CommunicationObjectAbortedException(obExc.Message);
            }
            catch (Exception exc)
            {
                string message = string.Format(Properties.Resources.ClientCallback_SendLogEvent_Exception_occured_in_ClientCallback_SendLogEvent___0_, exc.ToString());
                eventLog.WriteEntry(message);
                // The original exception becomes the inner exception, so the caller sees the cause
                // along with the formatted message.
                throw new Exception(message, exc);
            }
        }

        public void SendServerStatusChanged(string serverStatus)
        {
            try
            {                  
                // Passes the status string unchanged to the callback's SendServerStausChanged
                // member.
                _callback.SendServerStausChanged(serverStatus);
            }
            catch (CommunicationObjectAbortedException obExc)
            {
                throw new CommunicationObjectAbortedException(obExc.Message);
            }
            catch (Exception exc)
            {
                string message = string.Format(Properties.Resources.ClientCallback_SendServerStatusChanged_Exception_occured_in_ClientCallback_SendServerPropertyChanged___0_, exc.Message);
                eventLog.WriteEntry(message);
                throw new Exception(message, exc);
            }

        }

        /// <summary>
        /// The argument is the serialisable wrapper, in which items that are not sessions have
        /// already been dropped.
        /// </summary>
        public void SendSessionsCollectionChanged(NotifyCollectionChangedEventArgsWCFWrapper objToSend)
        {
            try
            {
                _callback.SendSessionsCollectionChanged(objToSend);
            }
            catch (CommunicationObjectAbortedException obExc)
            {
                throw new CommunicationObjectAbortedException(obExc.Message);
            }
            catch (Exception exc)
            {
                string message = string.Format(Properties.Resources.ClientCallback_SendSessionsCollectionChanged_Exception_occured_in_ClientCallback_SendSessionsCollectionChanged___0_, exc.Message);
                eventLog.WriteEntry(message);
                throw new Exception(message, exc);
            }
        }

        /// <summary>
        /// Sends a snapshot of one session's properties taken when the wrapper was built, not a
        /// live session.
        /// </summary>
        public void SendSessionStateChanged(TFTPSessionWCFWrapper session)
        {
            try
            {
                _callback.SendSessionStateChanged(session);
            }
            catch (CommunicationObjectAbortedException obExc)
            {
                throw new CommunicationObjectAbortedException(obExc.Message);
            }
            catch (Exception exc)
            {
                string message = string.Format(Properties.Resources.ClientCallback_SendSessionStateChanged_Exception_occured_in_ClientCallback_SendSessionStateChanged___0_, exc.ToString());
                eventLog.WriteEntry(message);
                throw new Exception(message, exc);
            }
        }

        /// <summary>
        /// Forwards a reload notice that carries no payload.
        /// </summary>
        public void SendReloadSettings()
        {
            try
            {
                _callback.SendReloadSettings();
            }
            catch (CommunicationObjectAbortedException obExc)
            {
                throw new CommunicationObjectAbortedException(obExc.Message);
            }
            catch (Exception exc)
            {
                string message = string.Format(Properties.Resources.ClientCallback_SendSessionStateChanged_Exception_occured_in_ClientCallback_SendSessionStateChanged___0_, exc.Message);
                eventLog.WriteEntry(message);
                throw new Exception(message, exc);
            }
        }
        #endregion
    }
}
