namespace TFTPServer.InfrastructureServices
{
    using System;
    using System.IO;
    using System.Diagnostics;

    using TFTPServer.Foundation.BaseObjects;
    using TFTPServer.Foundation.Definitions;
    using TFTPServer.InfrastructureServices.Properties;

    ///<summary>
    /// Logger
    ///</summary>
    public class Logger : ILogger
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Logger"/> class.
        /// </summary>
        public Logger()
        {
            // Messages are added from the server's worker threads, so the collection is expected
            // to raise its change notifications on the UI dispatcher.
            this.Messages = new DispatcheredObservableCollection<ILogMessage>();
            
        }

        ///<summary>
        /// Gets or sets name of the log file.
        ///</summary>
        ///<value>The name of the log file.</value>
        public string LogFileName { get; set; }

        ///<summary>
        /// Adds the information message.
        ///</summary>
        ///<param name="message">The message.</param>
        public virtual void AddInformation(string message)
        {
            if (!this._isInfo)
            {
                return;
            }

            var logMessage = new LogMessage(LogMessageType.Information, message);
            // One lock keeps the in-memory order and the file order of messages the same when
            // several threads log at once.
            lock (this._locker)
            {
                this.Messages.Add(logMessage);
                this.SaveToFile(logMessage);
            }
        }

        ///<summary>
        /// Adds the error.
        ///</summary>
        ///<param name="message">The message.</param>
        public virtual void AddError(string message)
        {
            if (!this._isError)
            {
                return;
            }

            var logMessage = new LogMessage(LogMessageType.Error, message);
            lock (this._locker)
            {
                this.Messages.Add(logMessage);
                this.SaveToFile(logMessage);
            }
        }

        ///<summary>
        /// Sets a value indicating whether this logger is error shown.
        ///</summary>
        ///<value><c>true</c> if this logger is error shown; otherwise, <c>false</c>.</value>
        public bool IsErrorShown
        {
            set
            {
                this._isError = value;
            }
        }

        ///<summary>
        /// Sets a value indicating whether this logger is information shown.
        ///</summary>
        ///<value><c>true</c> if this logger is information shown; otherwise, <c>false</c>.</value>
        public bool IsInformationShown
        {
            set
            {
                this._isInfo = value;
            }
        }

        ///<summary>
        /// Gets or sets the messages.
        ///</summary>
        ///<value>The messages.</value>
        public System.Collections.ObjectModel.ObservableCollection<ILogMessage> Messages { get; private set; }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            if (Messages.Count > 0)
            {
                // Returns the newest message; with no messages an empty string is returned.
                return Messages[Messages.Count - 1].Message;
            }

            return string.Empty;
        }

        /// <summary>
        /// Saves to file.
        /// </summary>
        protected void SaveToFile(ILogMessage message)
        {
            try
            {
                // Null means file logging is off or an earlier write failed; messages then stay in
                // memory only.
                if (this._streamWriter != null)
                {
                    this._streamWriter.WriteLine(message.ToString());
                    // Flushed on every message so entries survive an abrupt process exit.
                    this._streamWriter.Flush();
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
                // After one failed write, file logging stops until StartSaveToFile is called
                // again; the writer is closed so the file is not held open.
                try
                {
                    this._streamWriter.Close();
                }
                catch (Exception closeError)
                {
                    Trace.TraceError(closeError.Message);
                }

                this._streamWriter = null;
            }
        }

        #region File to save

        ///<summary>
        /// Starts the save to file.
        ///</summary>
        public void StartSaveToFile()
        {
            // Closes any writer already open, so calling this twice does not leak the first file
            // handle.
            this.EndSaveToFile();

            try
            {
                // Appends to an existing log rather than replacing it.
                this._streamWriter = File.AppendText(this.LogFileName);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
                this._streamWriter = null;
                // Logged only after the writer is cleared, so this error goes to memory and is not
                // written to the file that failed to open.
                this.AddError(Resources.Logger_StartSaveToFile_Logger_can_not_open_log_file);
            }
        }

        ///<summary>
        /// Ends the save to file.
        ///</summary>
        public void EndSaveToFile()
        {
            // Under the messages' lock, so the writer is not closed while a message is written.
            lock (this._locker)
            {
                if (this._streamWriter != null)
                {
                    this._streamWriter.Close();
                    this._streamWriter = null;
                }
            }
        }

        #endregion

        #region private members

        private StreamWriter _streamWriter;
        protected bool _isInfo;
        protected readonly object _locker = new object();
        /// <summary>
        /// Errors are logged by default while information messages are not, until the matching
        /// setters change them.
        /// </summary>
        protected bool _isError = true;

        #endregion

        #region ILogger Members

        ///<summary>
        /// Gets a value indicating whether this instance is in saving to file state.
        ///</summary>
        ///<value>
        /// <c>true</c> if this instance is saving to file; otherwise, <c>false</c>.
        ///</value>
        public bool IsSaveToFile
        {
            get { return this._streamWriter != null; }
        }

        #endregion

        #region ILogger Members

        /// <summary>
        /// Appends the entry.
        /// </summary>
        /// <param name="entry">The entry to append.</param>
        public void AddEntry(ILogMessage entry)
        {
            // Types other than Error and Information are ignored; both cases still obey the
            // shown/hidden switches.
            switch (entry.Type)
            {
                case LogMessageType.Error:
                    this.AddError(entry.Message);
                    break;

                case LogMessageType.Information:
                    this.AddInformation(entry.Message);
                    break;
            }
        }
        #endregion
    }
}
