/*
 * Implements the TFTP server interface for the UI by controlling a Windows service through a
 * ServiceController instead of running a server itself. Run starts the service if it is stopped or
 * paused, passing "UI", and then subscribes to the service's notifications through
 * ServiceCallbacks. Stop sends a custom command for a soft stop, and Terminate stops the service
 * outright. Status is kept locally, raised as a property change, and also updated from
 * ServiceCallbacks status events. The configuration properties only store their values, and this
 * class itself never adds to Sessions.
 */
using System;
using System.Net;
using System.Collections.ObjectModel;
using TFTPServer.Foundation.BaseObjects;
using TFTPServer.Foundation.Definitions;
using TFTPServer.UI.Properties;
using System.ServiceProcess;
using TFTPServer.InfrastructureServices;
using System.ComponentModel;
using System.Diagnostics;

namespace TFTPServer.UI
{
    /// <summary>
    /// Represents service proxcy which directs client requests to service.
    /// </summary>
    public class TFTPServiceProxy : ObservableObject, ITFTPServer, INotifyPropertyChanged
    {
        private enum ServiceStatus
        {
            Running,
            Stopped,
            Paused
        }

        /// <summary>
        /// Custom command codes for ExecuteCommand: 128 is sent by Stop, and 129 is sent by Run
        /// while a soft stop is in progress. Windows accepts custom commands only in the range 128
        /// to 255.
        /// </summary>
        private const int constCustomCommandForSoftStopServer = 128;
        private const int constCustomCommandForCancelingSoftStopServer = 129;

        //Service controls
        private ServiceController _serviceController;
        /// <summary>
        /// Thirty-second limit for waiting after start and terminate. The timeout messages report
        /// its Seconds component, here 30.
        /// </summary>
        private TimeSpan _timeoutForServiceOperation = new TimeSpan(0, 0, 30);

        private ILogger _logger;
        /// <summary>
        /// Set by WireWithService once the service is found running. Until then Stop does nothing,
        /// and it is never reset here.
        /// </summary>
        private bool _initialized;

        #region Properties

        private TFTPServerStatus _serverStatus;
        /// <summary>
        /// Defaults: any interface, port 69, timeout 10, block size 512, anticipation window 0,
        /// resend count 5. The setters below only store values, and nothing here forwards them to
        /// the service.
        /// </summary>
        private IPAddress _interface = IPAddress.Any;
        private int _serverPort = 69;
        private int _timeOut = 10;
        private int _blockSize = 512;
        private int _anticipationWindow;
        private int _resendCount = 5;

        /// <summary>
        /// Readonly, so the same collection instance is exposed through Sessions for the proxy's
        /// whole life.
        /// </summary>
        private readonly ObservableCollection<ITFTPSession> _sessions =
            new DispatcheredObservableCollection<ITFTPSession>();
        #endregion

        /// <summary>
        /// Built once and shared by every instance; the Status setter raises it.
        /// </summary>
        private static readonly System.ComponentModel.PropertyChangedEventArgs StatusChangedArgs =
            Foundation.BaseObjects.PropertyHelper.CreateArgs<TFTPServiceProxy>(x => x.Status);
        
        /// <summary>
        /// Initializes a new instance of the <see cref="TFTPServiceProxy"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        public TFTPServiceProxy(ILogger logger)
        {
            // TryToStartService replaces this controller with a new one before each start attempt.
            _serviceController = new ServiceController(ServiceManager.ServiceName);
            _logger = logger;
            // The initial status can only be Running or Stopped, as GetServiceStatus maps
            // everything else to Stopped.
            this.Status = GetServiceStatus();

            //It's important always create class instance
            new ServiceCallbacks();
            // From here on, status events raised through ServiceCallbacks update this proxy's
            // Status.
            ServiceCallbacks.OnStatusChanged += ServiceCallbacksPropertyChanged;
        }

        private void ServiceCallbacksPropertyChanged(object sender, StatusChangedEventArgs e)
        {
            // On a Stopped event the handler blocks until the controller reports Stopped, with no
            // timeout. This keeps Status from reading Stopped while the service is still shutting
            // down.
            if (e.Status == TFTPServerStatus.Stopped)
            {
                _serviceController.WaitForStatus(ServiceControllerStatus.Stopped);
                Status = TFTPServerStatus.Stopped;
                return;
            }
            Status = e.Status;
        }

        /// <summary>
        /// Starts the run cycle.
        /// </summary>
        public void WireWithService()
        {
            // Subscribing requires a running service. Otherwise the resource message is thrown as
            // InvalidOperationException, which Run passes on to its caller.
            if (GetServiceStatus() == TFTPServerStatus.Running)
            {
                // SubscribeToNotifications receives whatever ConfigurationManager holds at the
                // time of this call.
                _initialized = true;
                //Subscribe to server notifications
                ServiceCallbacks.SubscribeToNotifications(_logger, this, ConfigurationManager);
            }
            else
            {
                throw new InvalidOperationException(Properties.Resources.TFTPService_has_not_been_started);
            }
        }

        private bool CanServiceStart()
        {
            // A start is attempted only when the service is installed and Paused or Stopped;
            // running or pending states are left alone.
            var result = ServiceManager.IsServiceInstalled() &&
                         (_serviceController.Status == ServiceControllerStatus.Paused
                         || _serviceController.Status == ServiceControllerStatus.Stopped);
            return result;
        }

        private void TryToStartService()
        {
            _serviceController = new ServiceController(ServiceManager.ServiceName);

            // While a soft stop is pending, command 129 cancels it instead of starting the
            // service. The method returns before WireWithService, and Run then sets Status to
            // Running.
            if (Status == TFTPServerStatus.SoftStopping)
            {
                _serviceController.ExecuteCommand(constCustomCommandForCancelingSoftStopServer);
                return;
            }
            if (CanServiceStart())
            {
                try
                {
                    // The service receives "UI" as its single start argument.
                    string[] args = new string[] { "UI" };
                    _serviceController.Start(args);
                    // Status was not SoftStopping on entry, so this skips the wait only if a
                    // ServiceCallbacks event changed it during Start.
                    if (Status != TFTPServerStatus.SoftStopping)
                    {
                        _serviceController.WaitForStatus(ServiceControllerStatus.Running, _timeoutForServiceOperation);
                    }
                }
                catch (System.ServiceProcess.TimeoutException ex)
                {
                    // A timeout is logged, not rethrown. Control falls through to WireWithService,
                    // which throws if the service is still not running.
                    Trace.TraceError(ex.Message);
                    _logger.AddError(
                        string.Format(Resources.TFTPServiceProxy_TryToStartService_Service_did_not_started_due_to_specified_timeout___0__seconds,
                                      _timeoutForServiceOperation.Seconds));
                }
                catch (InvalidOperationException ex)
                {
                    // An InvalidOperationException from Start or the wait is rethrown with the
                    // permissions message, and WireWithService is skipped.
                    Trace.TraceError(ex.Message);
                    throw new InvalidOperationException(Resources.TFTPServiceProxy_TryToStartService_Service_did_not_started_due_to_permissions);
                }
                catch (Exception ex)
                {
                    Trace.TraceError(ex.Message);
                    var message = string.Format(Resources.TFTPServiceProxy_TryToStartService_Exception_occured_on_service_start___0_, ex.ToString());
                    _logger.AddError(message);
                }
            }

            // Also reached when no start was needed, such as a service that is already running, so
            // each such Run call subscribes again.
            WireWithService();
        }

        private void TryToSoftStopService()
        {
            // The command is sent only to an installed, running service. Otherwise nothing
            // happens, although Stop has already set Status to SoftStopping.
            if (ServiceManager.IsServiceInstalled() && _serviceController.Status == ServiceControllerStatus.Running)
            {
                try
                {
                    // No wait follows, unlike terminate, so within this class Stopped can then
                    // only come from a ServiceCallbacks status event.
                    _serviceController.ExecuteCommand(constCustomCommandForSoftStopServer);
                }
                catch (System.ServiceProcess.TimeoutException ex)
                {
                    Trace.TraceError(ex.Message);
                    _logger.AddError(
                        string.Format(Resources.TFTPServiceProxy_TryToSoftStopService_Service_did_not_soft_stoped_due_to_specified_timeout___0__seconds,
                                      _timeoutForServiceOperation.Seconds));
                }
                catch (Exception ex)
                {
                    Trace.TraceError(ex.Message);
                    var message = string.Format(Resources.TFTPServiceProxy_TryToSoftStopService_Exception_occured_on_service_soft_stop___0_, ex.Message);
                    _logger.AddError(message);
                }
            }
        }

        private void TryToTerminateService()
        {
            if (ServiceManager.IsServiceInstalled() && _serviceController.Status == ServiceControllerStatus.Running)
            {
                try
                {
                    // Waits up to the 30-second limit. Failures are logged rather than thrown, and
                    // Terminate sets Stopped regardless.
                    _serviceController.Stop();
                    _serviceController.WaitForStatus(ServiceControllerStatus.Stopped, _timeoutForServiceOperation);
                }
                catch (System.ServiceProcess.TimeoutException ex)
                {
                    Trace.TraceError(ex.Message);
                    _logger.AddError(
                        string.Format(Resources.TFTPServiceProxy_TryToTerminateService_Service_did_not_terminated_due_to_specified_timeout___0__seconds,
                                      _timeoutForServiceOperation.Seconds));
                }
                catch (Exception ex)
                {
                    Trace.TraceError(ex.Message);
                    var message = string.Format(Resources.TFTPServiceProxy_TryToTerminateService_Exception_occured_on_service_terminate___0_, ex.Message);
                    _logger.AddError(message);
                }
            }
        }

        /// <summary>
        /// Paused and pending states, and a service that is not installed, all map to Stopped.
        /// </summary>
        private TFTPServerStatus GetServiceStatus()
        {
            TFTPServerStatus result = TFTPServerStatus.Stopped;
            if (ServiceManager.IsServiceInstalled() && _serviceController.Status == ServiceControllerStatus.Running)
            {
                result = TFTPServerStatus.Running;
            }
            return result;
        }

        #region ITFTPServer implementation

        /// <summary>
        /// Gets or sets the configuration manager.
        /// </summary>
        /// <value>
        /// The configuration manager.
        /// </value>
        public IConfigurationManager ConfigurationManager { get; set; }

        /// <summary>
        /// Starts the tftp server. Do nothing in case when server already running.
        /// </summary>
        public void Run()
        {
            // Reached only if TryToStartService returns, which normally means WireWithService
            // found the service running. The soft-stop cancel path returns early without that
            // check.
            TryToStartService();
            Status = TFTPServerStatus.Running;
        }

        /// <summary>
        /// Stops operation cycle of the server. Do nothing in case when server already stopped.
        /// </summary>
        public void Stop()
        {
            // Before a successful Run, Stop is a no-op.
            if (_initialized)
            {
                // Set before the command is sent, so the UI shows SoftStopping at once and a
                // following Run takes the cancel path in TryToStartService.
                Status = TFTPServerStatus.SoftStopping;
                TryToSoftStopService();
            }
        }

        public void Restart()
        {
        }

        /// <summary>
        /// Stop all sessions then stops server..
        /// </summary>
        public void Terminate()
        {
            // Set unconditionally, even when the service was not running or stopping failed.
            TryToTerminateService();
            Status = TFTPServerStatus.Stopped;
        }

        /// <summary>
        /// Gets server status.
        /// </summary>
        /// <value>The server status.</value>
        public TFTPServerStatus Status
        {
            get { return _serverStatus; }
            set
            {
                // Raises a notification only on a real change, so repeated assignments from Run
                // and from service events do not raise duplicate PropertyChanged events.
                if (_serverStatus != value)
                {
                    _serverStatus = value;
                    OnPropertyChanged(StatusChangedArgs);
                }
            }
        }

        /// <summary>
        /// Gets or sets the interface.
        /// </summary>
        /// <value>The interface.</value>
        public IPAddress Interface
        {
            get { return _interface; }
            set { _interface = value; }
        }

        /// <summary>
        /// Gets or sets the server port.
        /// </summary>
        /// <value>The server port.</value>
        public int ListenPort
        {
            get { return _serverPort; }
            set { _serverPort = value; }
        }

        /// <summary>
        /// Gets or sets the time out.
        /// </summary>
        /// <value>The time out.</value>
        public int TimeOut
        {
            get { return _timeOut; }
            set { _timeOut = value; }
        }

        /// <summary>
        /// Gets or sets the size of the block.
        /// </summary>
        /// <value>The size of the block.</value>
        public int BlockSize
        {
            get { return _blockSize; }
            set { _blockSize = value; }
        }

        /// <summary>
        /// Gets or sets the anticipation window.
        /// </summary>
        /// <value>The anticipation window.</value>
        public int AnticipationWindow
        {
            get { return _anticipationWindow; }
            set { _anticipationWindow = value; }
        }

        /// <summary>
        /// Gets or sets the resend count.
        /// </summary>
        /// <value>The resend count.</value>
        public int ResendCount
        {
            get { return _resendCount; }
            set { _resendCount = value; }
        }

        /// <summary>
        /// Gets the sessions.
        /// </summary>
        /// <value>The sessions.</value>
        public ObservableCollection<ITFTPSession> Sessions
        {
            get { return _sessions; }
        }

        #endregion
    }
}
