/*
 * Hosts the WCF endpoint that lets clients subscribe for notifications and keeps a static list of
 * their callbacks, which the static Send methods broadcast to. The static constructor builds the
 * list and event log and opens the host, so the first use of any static member starts the service.
 * RegisterToListen adds the calling client; a Send method that hits a failing client removes it.
 * The subscribed event fires when the list gains its first entry and the all-unsubscribed event
 * when it becomes empty. Host and callback errors are written to the Windows event log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using TFTPServer.Foundation.Definitions;
using TFTPWindowsService.Properties;


namespace TFTPWindowsService
{
    /// <summary>
    /// Reentrant concurrency lets a service operation call back into a client while the call is
    /// still in progress; the static callback list changes under its lock, and notifications go
    /// to a copy of it.
    /// </summary>
    [ServiceBehavior(IncludeExceptionDetailInFaults = true, ConcurrencyMode = ConcurrencyMode.Reentrant)]
    public class WCFService : IWCFService
    {
        #region [INITIALIZATION...]
        public WCFService()
        {
        }


        /// <summary>
        /// Runs once before the first instance or static member is used; the list and event log
        /// must exist before StartWCFService, which writes to the log.
        /// </summary>
        static WCFService()
        {
            _clientCallbacks = new List<ClientCallback>();

            eventLog = ServiceHelper.GetEventLog();

            eventLog.WriteEntry(Resources.WCFService_WCFService_WCF_service_constructed);

            StartWCFService();
        }
        #endregion

        #region [EVENTS...]
        public static event EventHandler OnCallbackClientSubscribed;
        public static event EventHandler OnAllCallbackClientsUnsubscribed;
        #endregion

        #region [METHODS...]
        #region [PUBLIC STATIC METHODS...]
        /// <summary>
        /// Errors are logged and the host aborted, not rethrown, so the type still initializes when
        /// the host can't open and the Send methods keep working with an empty client list.
        /// </summary>
        public static void StartWCFService()
        {
            try
            {
                // No endpoints or base addresses are given here, so the host takes them from the
                // application's configuration.
                ServiceHost = new ServiceHost(typeof(WCFService));

                eventLog.WriteEntry(Resources.WCFService_StartWCFService_Starting_WCF_service);

                ServiceHost.Open();

                eventLog.WriteEntry(Resources.WCFService_StartWCFService_Started_WCF_service);
            }
            catch (Exception ex)
            {
                string log = string.Format(Resources.WCFService_StartWCFService_Exception_occured_in_WCF_service___0_, ex.Message);

                eventLog.WriteEntry(log);

                if (ServiceHost != null)
                {
                    // Abort, as Close throws on a host that failed to open.
                    ServiceHost.Abort();
                }

                eventLog.WriteEntry(Resources.WCFService_StartWCFService_Closed_WCF_service);
            }
        }


        /// <summary>
        /// Closes the host only if one was created; the field is not reset to null afterwards.
        /// </summary>
        public static void StopWCFService()
        {
            if (ServiceHost != null)
            {
                ServiceHost.Close();
            }
        }

        /// <summary>
        /// The count is read after the lock is released; when this removal empties the list, the
        /// all-unsubscribed event fires on the calling thread.
        /// </summary>
        private static void RemoveCallback(ClientCallback cb)
        {
            lock (_clientCallbacks)
                _clientCallbacks.Remove(cb);

            if (_clientCallbacks.Count == 0)
            {
                RiseOnAllCallbackClientsUnsubscribed();
            }
        }


        /// <summary>
        /// Static event, so the sender is null.
        /// </summary>
        private static void RiseOnAllCallbackClientsUnsubscribed()
        {
            if (OnAllCallbackClientsUnsubscribed != null)
            {
                OnAllCallbackClientsUnsubscribed(null, new EventArgs());
            }
        }
        #endregion
        #endregion

        #region [INTERFACE: IWCFService]
        public void RegisterToListen()
        {
            try
            {
                if (eventLog == null)
                {
                    ServiceHelper.GetEventLog();
                }

                // Wraps the channel of the client making this call, together with the event log's
                // source and log name.
                ClientCallback clientCallback = new ClientCallback(eventLog.Source, eventLog.Log, OperationContext.Current.GetCallbackChannel<IClientCallback>());
                // Mono opens a callback channel on its first call, and concurrent first calls race
                // to open it and fail. So the new client gets one call, a settings reload, before
                // it is listed and notifications can reach it from several threads at once.
                clientCallback.SendReloadSettings();

                // Added only after the initial reload succeeds; if that throws, the catch below
                // logs and rethrows and the client is never listed.
                lock (_clientCallbacks)
                    _clientCallbacks.Add(clientCallback);

                // A count of one means this client is the only listener, so subscribers learn that
                // notifications now have a receiver; the event runs on a task so this call returns
                // without waiting for its handlers.
                if (_clientCallbacks.Count == 1)
                {
                    Task.Factory.StartNew(RiseOnCallbackClientSubscribed);
                }
            }
            catch (Exception ex)
            {
                string log = string.Format(Resources.WCFService_RegisterToListen_Exception_occured_in_WCFService_RegisterToListen___0_, ex.Message);

                eventLog.WriteEntry(log);

                // Rethrown with the logged text as message and the original exception as inner
                // exception.
                throw new Exception(log, ex);
            }
        }
        #endregion


        #region [STATIC IMPLEMENTATION...]
        #region [FIELDS...]
        private static EventLog eventLog;
        private static ServiceHost ServiceHost;
        /// <summary>
        /// Shared by all instances and the static senders; changed only under a lock on the list
        /// itself.
        /// </summary>
        private static List<ClientCallback> _clientCallbacks;
        #endregion

        #region [PROPERTIES...]
        /// <summary>
        /// Read without the lock; true when at least one callback is listed, and used by the Send
        /// methods to skip building a snapshot.
        /// </summary>
        public static bool IsClientConnected
        {
            get { return !(_clientCallbacks.Count() == 0); }
        }
        #endregion


        #region [PRIVATE METHODS...]
        /// <summary>
        /// Returns a copy taken under the lock, so callers iterate without holding it while
        /// callbacks are added or removed.
        /// </summary>
        private static List<ClientCallback> ClientCallbacks()
        {
            lock (_clientCallbacks)
                return _clientCallbacks.ToList();
        }

        /// <summary>
        /// Static event, so the sender is null; raised on a task from RegisterToListen.
        /// </summary>
        private static void RiseOnCallbackClientSubscribed()
        {
            if (OnCallbackClientSubscribed != null)
            {
                OnCallbackClientSubscribed(null, new EventArgs());
            }
        }
        #endregion
        #endregion

        #region [STATIC INTERFACE: CLIENT CALLBACK...]
        /// <summary>
        /// Every Send method follows this pattern: clientCallback tracks the callback being called,
        /// so the catch removes the one that failed. The first failure ends the loop, so callbacks
        /// after it miss this notification but stay listed.
        /// </summary>
        public static void SendLogEvent(ServiceLogEventArgs eventLogEventArgs)
        {
            ClientCallback clientCallback = null;

            if (IsClientConnected == true)
            {
                try
                {
                    // A copy, so RemoveCallback or RegisterToListen can change the list meanwhile.
                    foreach (ClientCallback cb in ClientCallbacks())
                    {
                        if (cb != null)
                        {
                            clientCallback = cb;

                            // Message and log type are combined into one string through the
                            // resource format.
                            string logEvent = string.Format(Resources.WCFService_SendLogEvent__0___1_, eventLogEventArgs.Message, eventLogEventArgs.LogType);

                            cb.SendLogEvent(logEvent);
                        }
                    }
                }
                catch (CommunicationObjectAbortedException)
                {
                    // An aborted channel means the client is gone; it is removed without logging.
                    RemoveCallback(clientCallback);
                }
                catch (Exception ex)
                {
                    // Any other failure is logged with the full exception text, and the client is
                    // removed as well.
                    string log = string.Format(Resources.WCFService_SendLogEvent_Exception_occured_in_WCFService_SendLogEvent___0_, ex.ToString());

                    eventLog.WriteEntry(log);

                    RemoveCallback(clientCallback);
                }
            }
        }


        public static void SendServerStatusChanged(string serverStatus)
        {
            ClientCallback clientCallback = null;

            if (IsClientConnected == true)
            {
                try
                {
                    foreach (ClientCallback cb in ClientCallbacks())
                    {
                        if (cb != null)
                        {
                            clientCallback = cb;

                            cb.SendServerStatusChanged(serverStatus);
                        }
                    }
                }
                catch (CommunicationObjectAbortedException)
                {
                    RemoveCallback(clientCallback);
                }
                catch (Exception ex)
                {
                    // Logs both the exception message and its full text.
                    string log = string.Format(Resources.WCFService_SendServerStatusChanged_Exception_occured_in_WCFService_SendServerStatusChanged___0____1_, ex.Message, ex);

                    eventLog.WriteEntry(log);

                    RemoveCallback(clientCallback);
                }
            }
        }


        public static void SendSessionsCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ClientCallback clientCallback = null;

            if (IsClientConnected == true)
            {
                try
                {
                    foreach (ClientCallback cb in ClientCallbacks())
                    {
                        if (cb != null)
                        {
                            clientCallback = cb;
                            // A new wrapper is built for each client from the same event
                            // arguments.
                            NotifyCollectionChangedEventArgsWCFWrapper toSend = new NotifyCollectionChangedEventArgsWCFWrapper(e);

                            cb.SendSessionsCollectionChanged(toSend);
                        }
                    }
                }
                catch (CommunicationObjectAbortedException)
                {
                    RemoveCallback(clientCallback);
                }
                catch (Exception ex)
                {
                    string log = string.Format(Resources.WCFService_SendSessionsCollectionChanged_Exception_occured_in_WCFService_SendSessionsCollectionChanged___0_, ex.Message);

                    eventLog.WriteEntry(log);

                    RemoveCallback(clientCallback);
                }
            }
        }


        public static void SendSessionStateChanged(ITFTPSession session)
        {
            ClientCallback clientCallback = null;

            if (IsClientConnected == true)
            {
                try
                {
                    foreach (ClientCallback cb in ClientCallbacks())
                    {
                        if (cb != null)
                        {
                            clientCallback = cb;
                            // A new wrapper is built for each client from the same session.
                            TFTPSessionWCFWrapper toSend = new TFTPSessionWCFWrapper(session);

                            cb.SendSessionStateChanged(toSend);
                        }
                    }
                }
                catch (CommunicationObjectAbortedException)
                {
                    RemoveCallback(clientCallback);
                }
                catch (Exception ex)
                {
                    // Logs the full exception text, including the stack trace.
                    string log = string.Format(Resources.WCFService_SendSessionStateChanged_Exception_occured_in_WCFService_SendSessionStateChanged___0_, ex.ToString());

                    eventLog.WriteEntry(log);

                    RemoveCallback(clientCallback);
                }
            }
        }


        /// <summary>
        /// Also called on a task from ServiceConfigurationManager after settings are saved.
        /// </summary>
        public static void SendReloadSettings()
        {
            ClientCallback clientCallback = null;

            if (IsClientConnected == true)
            {
                try
                {
                    foreach (ClientCallback cb in ClientCallbacks())
                    {
                        if (cb != null)
                        {
                            clientCallback = cb;

                            cb.SendReloadSettings();
                        }
                    }
                }
                catch (CommunicationObjectAbortedException)
                {
                    RemoveCallback(clientCallback);
                }
                catch (Exception)
                {
                    // Logs a fixed message without the exception details before removing the
                    // client.
                    string log = Resources.WCFService_SendReloadSettings_Unexpected_error;

                    eventLog.WriteEntry(log);

                    RemoveCallback(clientCallback);
                }
            }
        }
        #endregion
    }
}
