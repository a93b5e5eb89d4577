namespace TFTPServer.InfrastructureServices
{
    using System;

    using TFTPServer.Foundation.Definitions;

    /// <summary>
    /// StatusChanged event arguments
    /// </summary>
    public class StatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StatusChangedEventArgs"/> class.
        /// </summary>
        /// <param name="status">The status.</param>
        public StatusChangedEventArgs(TFTPServerStatus status)
        {
            // Set once at construction; handlers can only read the status.
            this.Status = status;
        }

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>The status.</value>
        public TFTPServerStatus Status { get; private set; }
    }
}
