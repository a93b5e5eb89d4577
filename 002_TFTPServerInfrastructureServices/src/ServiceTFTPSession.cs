namespace TFTPServer.InfrastructureServices
{
    using System;

    using TFTPServer.Foundation.BaseObjects;
    using TFTPServer.InfrastructureServices.TFTPServiceReference;

    /// <summary>
    /// TFTPSession
    /// </summary>
    public class ServiceTFTPSession : AbstractBaseTFTPSession
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceTFTPSession"/> class from the wrapper.
        /// </summary>
        /// <param name="wrappedItem">The wrapped item.</param>
        public ServiceTFTPSession(TFTPSessionWCFWrapper wrappedItem)
        {
            // Copies a snapshot of the session reported by the remote service; later changes on
            // the service side are not reflected except through SetProcessed.
            IpAddress = wrappedItem.IpAddress;
            PortNumber = wrappedItem.PortNumber;
            Status = wrappedItem.Status;
            SessionType = wrappedItem.SessionType;
            FileName = wrappedItem.FileName;
            Processed = wrappedItem.Processed;
            FileSize = wrappedItem.FileSize;
            StartedTime = wrappedItem.StartedTime;
            FinishedTime = wrappedItem.FinishedTime;
        }

        /// <summary>
        /// Starts this session processing.
        /// </summary>
        public override void Start()
        {
            // This session only mirrors one running in the remote service, so it cannot be started
            // from here.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Cancels this session processing.
        /// </summary>
        public override void Cancel()
        {
            // Cancelling is likewise not available on a mirrored session.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Sets the processed value.
        /// </summary>
        public void SetProcessed(long value)
        {
            // Lets the progress counter be refreshed without rebuilding the whole session from a
            // new wrapper.
            Processed = value;
        }
    }
}
