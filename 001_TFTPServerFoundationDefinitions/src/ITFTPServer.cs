using System.Net;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace TFTPServer.Foundation.Definitions
{
    /// <summary>
    /// Status moves through PendingStop while running sessions are shut down.
    /// </summary>
    public interface ITFTPServer : INotifyPropertyChanged
    {
        void Run();

        void Stop();

        /// <summary>
        /// Unlike Stop, ends at once without waiting for sessions to finish.
        /// </summary>
        void Terminate();

        void Restart();

        TFTPServerStatus Status { get; }

        IPAddress Interface { get; set; }

        /// <summary>
        /// Server listening port. Should be between socket.MinPort and socket.MaxPort.
        /// </summary>
        int ListenPort { get; set; }
        /// <summary>
        /// Seconds to wait for a packet before it is resent, up to ResendCount times.
        /// </summary>
        int TimeOut { get; set; }

        /// <summary>
        /// Set block size to more than 512 will reduce number of transmited blocks and consequently the time of the data transfer.
        /// </summary>
        int BlockSize { get; set; }

        /// <summary>
        /// The number of un-ACKnowledged blocks of data that can be transmited before an ACKnowledgement is required.
        /// </summary>
        int AnticipationWindow { get; set; }

        int ResendCount { get; set; }

        /// <summary>
        /// Holds sessions of both directions for display in the interface.
        /// </summary>
        ObservableCollection<ITFTPSession> Sessions { get; }
    }
}
