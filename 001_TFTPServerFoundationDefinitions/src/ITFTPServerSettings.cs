/*
 * Contract for the full mutable set of server settings, covering TFTP transfer options and
 * remote-agent options. It adds change notification, cloning and comparison through the .NET
 * interfaces it extends. Reset, GetCopy and the IP-permission add and remove methods act on the
 * settings object itself.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace TFTPServer.Foundation.Definitions
{
    public interface ITFTPServerSettings : INotifyPropertyChanged, ICloneable, IComparable
    {
        void Reset();
        void GetCopy(ITFTPServerSettings settings);
        void AddIPPermission(IPPermission ipPermission);
        void RemoveIPPermission(IPPermission ipPermission);

        // Tftp server settings.
        string RootFolder { get; set; }
        string BindingIP { get; set; }
        int BindingPort { get; set; }
        int Timeout { get; set; }
        int MaxRetransmit { get; set; }
        FileNamesConflictResolve FileConflictResolve { get; set; }
        FileTransferPermissions TransferPermissions { get; set; }
        /// <summary>
        /// Both permission lists have public setters, so a caller can replace the whole collection,
        /// not only add or remove items.
        /// </summary>
        ObservableCollection<IPPermission> IPPermissions { get; set; }
        bool IsAnticipationWindowUsed { get; set; }
        int AnticipationWindowSize { get; set; }
        bool IsCustomDataPacketSizeUsed { get; set; }
        int DataPacketSize { get; set; }
        bool IsDirFileUsed { get; set; }
        bool IsServiceInstalled { get; set; }
        LoggingDetailsLevel LogDetailsLevel { get; set; }
        bool IsUploadLimitUsed { get; set; }

        /// <summary>
        /// In Mb.
        /// </summary>
        int UploadLimitSize { get; set; }

        // Remote control and status change notification settings.
        bool IsRemoteAgentEnabled { get; set; }
        /// <summary>
        /// These mirror IRemoteAgent's members, but the interface is a string here rather than an
        /// IPAddress, as BindingIP is above.
        /// </summary>
        bool RemoteAgentSupportConnectFromAnyIP { get; set; }
        string RemoteAgentInterface { get; set; }
        int RemoteAgentPort { get; set; }
        ObservableCollection<RemoteAgentIPPermission> RemoteAgentIPPermissions { get; set; }
    }
}
