/*
 * Extends the infrastructure logger so that information and error messages are stored in the
 * message list, saved to file and also pushed to a connected client. Each override returns at once
 * when its level is disabled. Otherwise it adds, saves and queues the client notice under the
 * shared lock, which keeps list and file order the same across concurrent callers. The client send
 * runs on a separate task, so a slow callback does not hold the lock.
 */
using System;
using TFTPServer.Foundation.Definitions;

namespace TFTPWindowsService
{
    public class WCFLogger : TFTPServer.InfrastructureServices.Logger
    {
        /// <summary>
        /// Add and save information message (overrided to notify client)
        /// </summary>
        /// <param name="message"></param>
        public override void AddInformation(string message)
        {
            // _isInfo comes from the base logger; when it is false the message is neither stored,
            // saved nor sent.
            if (!_isInfo) return;

            TFTPServer.InfrastructureServices.LogMessage msg;
            msg = new TFTPServer.InfrastructureServices.LogMessage(TFTPServer.Foundation.Definitions.LogMessageType.Info, message);
            lock (_locker)
            {
                Messages.Add(msg);

                SaveToFile(msg);

                SendSaveLogEventToClient(message, LogMessageType.Info);
            }
        }

        /// <summary>
        /// Add and save error message (overrided to notify client)
        /// </summary>
        /// <param name="message"></param>
        public override void AddError(string message)
        {
            if (!_isError) return;

            TFTPServer.InfrastructureServices.LogMessage msg;
            msg = new TFTPServer.InfrastructureServices.LogMessage(TFTPServer.Foundation.Definitions.LogMessageType.Error, message);
            lock (_locker)
            {
                Messages.Add(msg);
                SaveToFile(msg);
                SendSaveLogEventToClient(message, LogMessageType.Error);
            }
        }
        
        private void SendSaveLogEventToClient(string message, LogMessageType messType)
        {
            // When no client is connected nothing is built or sent.
            if (WCFService.IsClientConnected)
            {
                try
                {
                    
                    ServiceLogEventArgs eventArgs = new ServiceLogEventArgs(message, messType);

                    // The catch below only sees failures in creating the event args or starting
                    // the task; exceptions thrown by SendLogEvent inside the task do not reach it.
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        WCFService.SendLogEvent(eventArgs);
                    });
                }
                catch (Exception exc)
                {
                    string message1 = string.Format(Properties.Resources.TFTPService_SendSaveLogEventToClient_Exception_occured_in_TFTPServer_Server_PropertyChanged___0_, exc.Message);
                    throw new Exception(message1, exc);
                }
            }
        }        
    }
}
