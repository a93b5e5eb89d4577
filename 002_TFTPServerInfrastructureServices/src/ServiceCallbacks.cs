/*
 * Receives callbacks pushed by a WCF service and mirrors them into local state: log entries,
 * server status, the server's session list and a settings reload. SubscribeToNotifications must
 * run first, because it stores the logger, server and configuration manager in static fields that
 * every callback uses. It then wraps a new callback instance in an InstanceContext and registers
 * the client to listen. Log strings become LogMessage values announced through PropertyChanged,
 * and status strings raise the static OnStatusChanged event. Session changes add, remove or update
 * ServiceTFTPSession objects, matched by IP address and port.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using TFTPServer.Foundation.BaseObjects;
using TFTPServer.Foundation.Definitions;
using TFTPServer.InfrastructureServices.Properties;
using TFTPServer.InfrastructureServices.TFTPServiceReference;

namespace TFTPServer.InfrastructureServices
{
    public class ServiceCallbacks : IWCFServiceCallback, INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so it is shared by all instances; IsServiceConnected only tests whether it has
        /// been created.
        /// </summary>
        private static InstanceContext _context;

        private static WCFServiceClient _serviceClient;

        private static IConfigurationManager _configurationManager;

        private LogMessage _eventLog;

        private static ILogger _logger;

        private static ITFTPServer _server;

        private static bool _isServiceConnected;

        /// <summary>
        /// Created once and reused for every EventLogEntry change notification.
        /// </summary>
        private static readonly PropertyChangedEventArgs EventLogEntryChangedArgs = PropertyHelper.CreateArgs<ServiceCallbacks>(x => x.EventLogEntry);

        #region Public Methods
        public static void SubscribeToNotifications(ILogger logger, ITFTPServer server, IConfigurationManager configurationManager)
        {
            _logger = logger;
            _server = server;
            _configurationManager = configurationManager;
            // WCF invokes callbacks on this particular instance, so PropertyChanged subscribers
            // must attach to it rather than to any other ServiceCallbacks object.
            _context = new InstanceContext(new ServiceCallbacks());
            _serviceClient = new WCFServiceClient(_context);
            _serviceClient.RegisterToListen();
        }

        public static bool IsServiceConnected
        {
            get
            {
                // Recomputed on every read: connected means only that SubscribeToNotifications has
                // created the context, not that the channel is still open. Any value stored
                // through the setter is overwritten here.
                _isServiceConnected = _context != null;
                return _isServiceConnected;
            }
            private set
            {
                _isServiceConnected = value;
            }
        }

        public LogMessage EventLogEntry
        {
            get
            {
                return _eventLog;
            }
            set
            {
                // Assigning the current entry again is ignored, so it is neither logged twice nor
                // announced twice.
                if (_eventLog != value)
                {
                    _eventLog = value;
                    _logger.AddEntry(_eventLog);
                    OnPropertyChanged(EventLogEntryChangedArgs);
                }
            }
        }

        public void SendLogEvent(string eventLog)
        {
            EventLogEntry = ParseEventLogEntry(eventLog);
        }

        public void SendServerStausChanged(string serverStatus)
        {
            // The name is parsed case-insensitively. An unknown name throws, and this method does
            // not catch it.
            var status = (TFTPServerStatus)Enum.Parse(typeof(TFTPServerStatus), serverStatus, true);
            RiseOnStatusChanged(status);
        }

        public void SendSessionsCollectionChanged(NotifyCollectionChangedEventArgsWCFWrapper objToSend)
        {
            var item = objToSend;

            try
            {
                // The action name is parsed case-sensitively. Actions other than Add and Remove
                // fall through the switch and change nothing.
                var action = (NotifyCollectionChangedAction)Enum.Parse(typeof(NotifyCollectionChangedAction), item.Action, false);

                switch (action)
                {
                    case NotifyCollectionChangedAction.Add:
                        {
                            foreach (TFTPSessionWCFWrapper ses in item.NewItems)
                            {
                                ITFTPSession session = GetSessionObj(ses);
                                _server.Sessions.Add(session);
                            }
                            break;
                        }

                    case NotifyCollectionChangedAction.Remove:
                        {
                            foreach (TFTPSessionWCFWrapper ses in item.OldItems)
                            {
                                ITFTPSession sessClosed = GetSessionObj(ses);
                                // A session is identified by IP address plus port. The closed
                                // wrapper is converted only to read those two values, and only the
                                // first match is removed.
                                var session = _server.Sessions.FirstOrDefault(s => s.IpAddress.Equals(sessClosed.IpAddress) && s.PortNumber.CompareTo(sessClosed.PortNumber) == 0);
                                if (session != null)
                                {
                                    _server.Sessions.Remove(session);
                                }
                            }
                            break;
                        }
                }
            }
            catch (Exception exception)
            {
                string errMessage = string.Format(Resources.ServiceCallbacks_SendSessionsCollectionChanged_Exception_occured_in_SendSessionsCollectionChanged___0_, exception.Message);
                _logger.AddError(errMessage);
            }
        }

        public void SendSessionStateChanged(TFTPSessionWCFWrapper session)
        {
            try
            {
                ITFTPSession sessionChanged = GetSessionObj(session);

                var sessionObj = _server.Sessions.FirstOrDefault(s => s.IpAddress.Equals(sessionChanged.IpAddress) && s.PortNumber.CompareTo(sessionChanged.PortNumber) == 0);

                // Updates for sessions that are not in the list are ignored. The cast assumes the
                // stored session is a ServiceTFTPSession; any other type throws and is logged
                // below.
                if (sessionObj != null)
                {
                    ((ServiceTFTPSession)sessionObj).SetProcessed(sessionChanged.Processed);
                }
            }
            catch (Exception exception)
            {
                var errMessage = string.Format(Resources.ServiceCallbacks_SendSessionStateChanged_Exception_occured_in_SendSessionStateChanged___0_, exception.Message);
                _logger.AddError(errMessage);
            }
        }

        private ITFTPSession GetSessionObj(TFTPSessionWCFWrapper item)
        {
            // Each call builds a new object, so the result is never the instance held in
            // _server.Sessions.
            ITFTPSession session = new ServiceTFTPSession(item);
            return session;
        }

        public void SendReloadSettings()
        {
            // Lets the service tell this side to reread its persisted settings.
            _configurationManager.LoadPersistingSettings();
        }

        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }

        #endregion INotifyPropertyChanged Members

        /// <summary>
        /// Static, so listeners can subscribe before SubscribeToNotifications creates the instance;
        /// the sender passed is that callback instance.
        /// </summary>
        public static event EventHandler<StatusChangedEventArgs> OnStatusChanged;
        private void RiseOnStatusChanged(TFTPServerStatus status)
        {
            if (OnStatusChanged != null)
            {
                var e = new StatusChangedEventArgs(status);
                OnStatusChanged(this, e);
            }
        }

        private LogMessage ParseEventLogEntry(string eventLog)
        {
            // The expected form is message@type. For example, "a@Warn" yields message "a" and type
            // name "Warn", parsed case-insensitively. An '@' inside the message shifts the parts,
            // and a string without '@' throws.
            var parsed = eventLog.Split('@');
            var castedEventLogEntry = new LogMessage((LogMessageType)Enum.Parse(typeof(LogMessageType), parsed[1], true), parsed[0]);
            return castedEventLogEntry;
        }
    }
}
