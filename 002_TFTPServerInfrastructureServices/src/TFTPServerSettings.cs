/*
 * Holds the TFTP server's configuration as one observable object, with each setting a property
 * whose setter stores the new value and raises PropertyChanged only when it differs from the
 * stored one. The constructor and Reset both run SetDefaultsValues, so a new instance starts from
 * the same defaults that Reset restores. Clone builds a separate instance with copied permission
 * entries, while GetCopy writes another settings object's values into this one and refills its
 * existing permission collections. CompareTo walks the values in a fixed order and returns the
 * first non-zero result, which lets callers tell whether two settings objects differ.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using TFTPServer.Foundation;
using TFTPServer.Foundation.BaseObjects;
using TFTPServer.Foundation.Definitions;
using TFTPServer.InfrastructureServices.Properties;

namespace TFTPServer.InfrastructureServices
{
    /// <summary>
    /// Each setting follows the same shape: a static PropertyChangedEventArgs built once from the
    /// property's lambda and passed on every notification, a private backing field, and a property
    /// whose setter returns early when the value is unchanged. A new setting also needs a line in
    /// SetDefaultsValues, Clone and GetCopy, and one in CompareTo if it should count there.
    /// </summary>
    [Serializable]
    class TFTPServerSettings : ObservableObject, ITFTPServerSettings
    {
        /// <summary>
        /// Runs SetDefaultsValues, so every new instance, including the one Clone creates, starts
        /// with both permission collections present and empty before anything else uses them.
        /// </summary>
        public TFTPServerSettings()
        {
            SetDefaultsValues();
        }

        #region Settings

        #region root folder

        #region root folder fields

        /// <summary>
        /// Built once per class and reused by every RootFolder notification, so no new event
        /// arguments are allocated on each set.
        /// </summary>
        private static readonly PropertyChangedEventArgs RootFolderChangeArgs = PropertyHelper.CreateArgs<TFTPServerSettings>(x => x.RootFolder);
        private string _rootFolder;

        #endregion root folder fields

        public string RootFolder
        {
            get { return _rootFolder; }
            set
            {
                // String == compares content ordinally, so setting the same path text again raises
                // no event, while a change only in letter case counts as a change.
                if (_rootFolder == value)
                    return;
                _rootFolder = value;
                // Raised only after the field holds the new value, so handlers that read
                // RootFolder see the updated path.
                OnPropertyChanged(RootFolderChangeArgs);
            }
        }

        #endregion root folder

        #region binding IP

        #region binding Ip fields

        private static readonly PropertyChangedEventArgs BindingIPChangeArgs = PropertyHelper.CreateArgs<TFTPServerSettings>(x => x.BindingIP);
        private string _bindingIP;

        #endregion binding Ip fields

        public string BindingIP
        {
            get { return _bindingIP; }
            set
            {
                if (_bindingIP == value)
                    return;
                _bindingIP = value;
                OnPropertyChanged(BindingIPChangeArgs);
            }
        }

        #endregion binding IP

        #region binding port

        #region binding port fields

        private static readonly PropertyChangedEventArgs BindingPortChangeArgs = PropertyHelper.CreateArgs<TFTPServerSettings>(x => x.BindingPort);
        private int _bindingPort;

        #endregion binding port fields

        public int BindingPort
        {
            get { return _bindingPort; }
            set
            {
                if (_bindingPort == value)
                    return;
                _bindingPort = value;
                OnPropertyChanged(BindingPortChangeArgs);
            }
        }

        #endregion binding port

        #region timeout

        #region timeout fields

        private static readonly PropertyChangedEventArgs TimeoutChangeArgs = PropertyHelper.CreateArgs<TFTPServerSettings>(x => x.Timeout);
        private int _timeout;

        #endregion timeout fields

        public int Timeout
        {
            get { return _timeout; }
            set
            {
                if (_timeout == value)
                    return;
                _timeout = value;
                OnPropertyChanged(TimeoutChangeArgs);
            }
        }

        #endregion timeout

        #region max retransmit

        #region max retransmit fields

        private static readonly PropertyChangedEventArgs MaxRetransmitChangeArgs = PropertyHelper.CreateArgs<TFTPServerSettings>(x => x.MaxRetransmit);
        private int _maxRetransmit;

        #endregion max retransmit fields

        public int MaxRetransmit
        {
            get { return _maxRetransmit; }
            set
            {
                if (_maxRetransmit == value)
                    return;
                _maxRetransmit = value;
                OnPropertyChanged(MaxRetransmitChangeArgs);
            }
        }

        #endregion max retransmit

        #region file conflict resolve

        #region file conflict resolve fields

        private static readonly PropertyChangedEventArgs FileConflictResolveChangeArgs = PropertyHelper.CreateArgs<TFTPServerSettings>(x => x.FileConflictResolve);
        private FileNamesConflictResolve _fileConflictResolve;

        #endregion file conflict resolve fields

        public FileNamesConflictResolve FileConflictResolve
        {
            get { return _fileConflictResolve; }
            set
            {
                if (_fileConflictResolve == value)
                    return;
                _fileConflictResolve = value;
                OnPropertyChanged(FileConflictResolveChangeArgs);
            }
        }

        #endregion file conflict resolve

        #region transfer permissions

        #region transfer permissions fields

        private static readonly PropertyChangedEventArgs TransferPermissionsChangeArgs = PropertyHelper.CreateArgs<TFTPServerSettings>(x => x.TransferPermissions);
        private FileTransferPermissions _transferPermissions;

        #endregion transfer permissions fields

        public FileTransferPermissions TransferPermissions
        {
            get { return _transferPermissions; }
            set
            {
                if (_transferPermissions == value)
                    return;
                _transferPermissions = value;
                OnPropertyChanged(TransferPermissionsChangeArgs);
            }
        }

        #endregion transfer permissions

        #region ip permissions

        #region ip permissions fields

        private static readonly PropertyChangedEventArgs IPPermissionsChangeArgs = PropertyHelper.CreateArgs<TFTPServerSettings>(x => x.IPPermissions);
        private ObservableCollection<IPPermission> _ipPermissions;

        #endregion ip permissions fields

        public ObservableCollection<IPPermission> IPPermissions
        {
            get { return _ipPermissions; }
            set
            {
                // For a collection, == compares references: assigning a different collection with
                // the same entries still raises PropertyChanged, while adding or removing entries
                // in the current collection raises only that collection's CollectionChanged, not
                // this event.
                if (_ipPermissions == value)
                    return;
                _ipPermissions = value;
                OnPropertyChanged(IPPermissionsChangeArgs);
            }
        }

        #endregion ip permissions

        #region anticipation window size

        #region anticipation window size fields

        private static readonly PropertyChangedEventArgs IsAnticipationWindowUsedChangeArgs = PropertyHelper.CreateArgs<TFTPServerSettings>(x => x.IsAnticipationWindowUsed);
        private bool _isAnticipationWindowUsed;

        #endregion anticipation window size fields

        /// <summary>
        /// The flag and AnticipationWindowSize are separate settings with separate notifications;
        /// switching the flag neither resets nor checks the size, which keeps whatever int it was
        /// given.
        /// </summary>
        public bool IsAnticipationWindowUsed
        {
            get { return _isAnticipationWindowUsed; }
            set
            {
                if (_isAnticipationWindowUsed == value)
                    return;
                _isAnticipationWindowUsed = value;
                OnPropertyChanged(IsAnticipationWindowUsedChangeArgs);
            }
        }

        #region size

        #region size fields

        private static readonly PropertyChangedEventArgs AnticipationWindowSizeChangeArgs = PropertyHelper.CreateArgs<TFTPServerSettings>(x => x.AnticipationWindowSize);
        private int _anticipationWindowSize;

        #endregion size fields

        public int AnticipationWindowSize
        {
            get { return _anticipationWindowSize; }
            set
            {
                if (_anticipationWindowSize == value)
                    return;
                _anticipationWindowSize = value;
                OnPropertyChanged(AnticipationWindowSizeChangeArgs);
            }
        }

        #endregion dimension

        #endregion anticipation window size

        #region data packet size

        #region is data packet size warning

        #region data packet size warning fields

        private static readonly PropertyChangedEventArgs IsCustomDataPacketSizeUsedChangeArgs = PropertyHelper.CreateArgs<TFTPServerSettings>(x => x.IsCustomDataPacketSizeUsed);
        private bool _isCustomDataPacketSizeUsed;

        #endregion data packet size warning fields

        /// <summary>
        /// Like the anticipation window pair, this flag and DataPacketSize are stored
        /// independently, so DataPacketSize keeps its value while the flag is off.
        /// </summary>
        public bool IsCustomDataPacketSizeUsed
        {
            get { return _isCustomDataPacketSizeUsed; }
            set
            {
                if (_isCustomDataPacketSizeUsed == value)
                    return;
                _isCustomDataPacketSizeUsed = value;
                OnPropertyChanged(IsCustomDataPacketSizeUsedChangeArgs);
            }
        }

        #endregion is data packet size warning

        #region value

        #region size fields

        private static readonly PropertyChangedEventArgs DataPacketSizeChangeArgs = PropertyHelper.CreateArgs<TFTPServerSettings>(x => x.DataPacketSize);
        private int _dataPacketSize;

        #endregion size fields

        public int DataPacketSize
        {
            get { return _dataPacketSize; }
            set
            {
                if (_dataPacketSize == value)
                    return;
                _dataPacketSize = value;
                OnPropertyChanged(DataPacketSizeChangeArgs);
            }
        }

        #endregion dimension

        #endregion data packet size

        #region is dir file used

        #region is dir file used fields

        private static readonly PropertyChangedEventArgs IsDirFileUsedChangeArgs = PropertyHelper.CreateArgs<TFTPServerSettings>(x => x.IsDirFileUsed);
        private bool _isDirFileUsed;

        #endregion is dir file used fields

        public bool IsDirFileUsed
        {
            get { return _isDirFileUsed; }
            set
            {
                if (_isDirFileUsed == value)
                    return;
                _isDirFileUsed = value;
                OnPropertyChanged(IsDirFileUsedChangeArgs);
            }
        }

        #endregion is dir file used

        #region is service installed

        #region is service installed fields

        private static readonly PropertyChangedEventArgs IsServiceInstalledChangeArgs = PropertyHelper.CreateArgs<TFTPServerSettings>(x => x.IsServiceInstalled);
        private bool _isServiceInstalled;

        #endregion is service installed fields

        public bool IsServiceInstalled
        {
            get { return _isServiceInstalled; }
            set
            {
                if (_isServiceInstalled == value)
                    return;
                _isServiceInstalled = value;
                OnPropertyChanged(IsServiceInstalledChangeArgs);
            }
        }

        #endregion is service installed

        #region log details level

        #region log detais level fields

        private static readonly PropertyChangedEventArgs LogDetailsLevelChangeArgs = PropertyHelper.CreateArgs<TFTPServerSettings>(x => x.LogDetailsLevel);
        private LoggingDetailsLevel _logDetailsLevel;

        #endregion log details level fields

        public LoggingDetailsLevel LogDetailsLevel
        {
            get { return _logDetailsLevel; }
            set
            {
                if (_logDetailsLevel == value)
                    return;
                _logDetailsLevel = value;
                OnPropertyChanged(LogDetailsLevelChangeArgs);
            }
        }

        #endregion log details level

        #region is upload limit used

        #region is upload limit used fields

        private static readonly PropertyChangedEventArgs IsUploadLimitUsedChangeArgs = PropertyHelper.CreateArgs<TFTPServerSettings>(x => x.IsUploadLimitUsed);
        private bool _isUploadLimitUsed;

        #endregion is upload limit used fields

        public bool IsUploadLimitUsed
        {
            get { return _isUploadLimitUsed; }
            set
            {
                if (_isUploadLimitUsed == value)
                    return;
                _isUploadLimitUsed = value;
                OnPropertyChanged(IsUploadLimitUsedChangeArgs);
            }
        }

        #endregion is upload limit used

        #region upload limit size

        #region upload limit size fields

        private static readonly PropertyChangedEventArgs UploadLimitSizeChangeArgs = PropertyHelper.CreateArgs<TFTPServerSettings>(x => x.UploadLimitSize);
        private int _uploadLimitSize;

        #endregion upload limit size fields
        public int UploadLimitSize
        {
            get { return _uploadLimitSize; }
            set
            {
                if (_uploadLimitSize == value)
                    return;
                _uploadLimitSize = value;
                OnPropertyChanged(UploadLimitSizeChangeArgs);
            }
        }

        #endregion upload limit size

        #region remote agent interface

        #region remote agent interfacce fields

        /// <summary>
        /// The arguments for RemoteAgentInterface are held in the field named
        /// RemoteAgentIPChangeArgs, so that is what the setter below raises.
        /// </summary>
        private static readonly PropertyChangedEventArgs RemoteAgentIPChangeArgs = PropertyHelper.CreateArgs<TFTPServerSettings>(x => x.RemoteAgentInterface);
        private string _remoteAgentInterface;
        #endregion remote agent interface fields

        public string RemoteAgentInterface
        {
            get { return _remoteAgentInterface; }
            set
            {
                if (_remoteAgentInterface == value)
                    return;

                _remoteAgentInterface = value;
                OnPropertyChanged(RemoteAgentIPChangeArgs);
            }
        }

        #endregion remote agent interface

        #region remote agent port

        #region remote agent port fields

        private static readonly PropertyChangedEventArgs RemoteAgentPortChangeArgs = PropertyHelper.CreateArgs<TFTPServerSettings>(x => x.RemoteAgentPort);
        private int _remoteAgentPort;

        #endregion remote agent port fields

        public int RemoteAgentPort
        {
            get { return _remoteAgentPort; }
            set
            {
                if (_remoteAgentPort == value)
                    return;
                _remoteAgentPort = value;
                OnPropertyChanged(RemoteAgentPortChangeArgs);
            }
        }

        #endregion remote agent port

        #region remote agent ip permissions

        #region remote agent ip permissions fields

        private static readonly PropertyChangedEventArgs RemoteAgentIPPermissionsChangeArgs = PropertyHelper.CreateArgs<TFTPServerSettings>(x => x.RemoteAgentIPPermissions);
        private ObservableCollection<RemoteAgentIPPermission> _remoteAgentIPPermissions;

        #endregion remote agent ip permissions fields

        public ObservableCollection<RemoteAgentIPPermission> RemoteAgentIPPermissions
        {
            get { return _remoteAgentIPPermissions; }
            set
            {
                // Reference comparison again, so only assigning another collection object raises
                // this event; edits inside the list do not.
                if (_remoteAgentIPPermissions == value)
                    return;
                _remoteAgentIPPermissions = value;
                OnPropertyChanged(RemoteAgentIPPermissionsChangeArgs);
            }
        }

        #endregion remote agent ip permissions

        #region is remote agent enabled

        #region is remote agent enabled fields

        private static readonly PropertyChangedEventArgs IsRemoteAgentEnabledChangeArgs = PropertyHelper.CreateArgs<TFTPServerSettings>(x => x.IsRemoteAgentEnabled);
        private bool _isRemoteAgentEnabled;

        #endregion is remote agent enabled fields

        public bool IsRemoteAgentEnabled
        {
            get { return _isRemoteAgentEnabled; }
            set
            {
                if (_isRemoteAgentEnabled == value)
                    return;
                _isRemoteAgentEnabled = value;
                OnPropertyChanged(IsRemoteAgentEnabledChangeArgs);
            }
        }

        #endregion is remote agent enabled

        #region is remote agent support connect from any ip

        #region is remote agent support connect from any ip fields

        private static readonly PropertyChangedEventArgs RemoteAgentSupportConnectFromAnyIPChangeArgs = PropertyHelper.CreateArgs<TFTPServerSettings>(x => x.RemoteAgentSupportConnectFromAnyIP);
        private bool _remoteAgentSupportConnectFromAnyIP;

        #endregion is remote agent support connect from any ip fields

        public bool RemoteAgentSupportConnectFromAnyIP
        {
            get { return _remoteAgentSupportConnectFromAnyIP; }
            set
            {
                if (_remoteAgentSupportConnectFromAnyIP == value)
                    return;
                _remoteAgentSupportConnectFromAnyIP = value;
                OnPropertyChanged(RemoteAgentSupportConnectFromAnyIPChangeArgs);
            }
        }

        #endregion is remote agent support connect from any ip

        #endregion settings

        #region settings operations

        /// <summary>
        /// Adds to whichever collection IPPermissions currently refers to, so it must be non-null;
        /// the constructor and Reset assign a fresh one.
        /// </summary>
        public void AddIPPermission(IPPermission ipPermission)
        {
            Action action = () => IPPermissions.Add(ipPermission);
            // ObservableCollection raises CollectionChanged on the thread that changes it, and WPF
            // bindings need that on the UI thread. So the add is marshalled through the MVVM Light
            // UI dispatcher while that thread is running, and runs inline otherwise.
            DispatcherInvoker.Invoke(action);
        }

        /// <summary>
        /// Removes through the same dispatcher route as AddIPPermission, so adds and removes raise
        /// CollectionChanged on the same thread. The entry is found by the collection's equality
        /// check, and an entry that is not present leaves the collection unchanged; the bool result
        /// of Remove is dropped.
        /// </summary>
        public void RemoveIPPermission(IPPermission ipPermission)
        {
            Action action = () => IPPermissions.Remove(ipPermission);
            DispatcherInvoker.Invoke(action);
        }

        #region ICloneable

        /// <summary>
        /// Returns a new TFTPServerSettings whose scalar values match this one and whose permission
        /// collections are new ones filled with each entry's Clone result, so adding or removing
        /// entries on either object does not touch the other.
        /// </summary>
        public object Clone()
        {
            // The object initializer runs after the constructor, so each assignment overwrites a
            // default; the permission collections are not assigned here and stay the empty ones
            // the constructor created until the loops below fill them.
            TFTPServerSettings clone = new TFTPServerSettings
            {
                AnticipationWindowSize = AnticipationWindowSize,
                BindingIP = BindingIP,
                BindingPort = BindingPort,
                DataPacketSize = DataPacketSize,
                FileConflictResolve = FileConflictResolve,
                IsAnticipationWindowUsed = IsAnticipationWindowUsed,
                IsCustomDataPacketSizeUsed = IsCustomDataPacketSizeUsed,
                IsDirFileUsed = IsDirFileUsed,
                IsServiceInstalled = IsServiceInstalled,
                MaxRetransmit = MaxRetransmit,
                RootFolder = RootFolder,
                Timeout = Timeout,
                TransferPermissions = TransferPermissions,
                LogDetailsLevel = LogDetailsLevel,
                IsUploadLimitUsed = IsUploadLimitUsed,
                UploadLimitSize = UploadLimitSize,
                RemoteAgentInterface = RemoteAgentInterface,
                RemoteAgentSupportConnectFromAnyIP = RemoteAgentSupportConnectFromAnyIP,
                RemoteAgentPort = RemoteAgentPort,
                IsRemoteAgentEnabled = IsRemoteAgentEnabled
            };
            // Entries are added in source order, which matters because CompareTo pairs permission
            // entries by position.
            foreach (var raPermission in RemoteAgentIPPermissions)
                clone.RemoteAgentIPPermissions.Add((RemoteAgentIPPermission)raPermission.Clone());
            foreach (var permission in IPPermissions)
                clone.IPPermissions.Add((IPPermission)permission.Clone());
            return clone;
        }

        /// <summary>
        /// Copies another settings object's values into this instance instead of replacing it, so
        /// existing PropertyChanged subscribers get one event per value that actually changes. Both
        /// permission collections keep their identity: they are cleared and refilled with cloned
        /// entries, which raises CollectionChanged rather than PropertyChanged for IPPermissions
        /// and RemoteAgentIPPermissions.
        /// </summary>
        public void GetCopy(ITFTPServerSettings settings)
        {
            AnticipationWindowSize = settings.AnticipationWindowSize;
            BindingIP = settings.BindingIP;
            BindingPort = settings.BindingPort;
            DataPacketSize = settings.DataPacketSize;
            FileConflictResolve = settings.FileConflictResolve;
            IsAnticipationWindowUsed = settings.IsAnticipationWindowUsed;
            IsCustomDataPacketSizeUsed = settings.IsCustomDataPacketSizeUsed;
            IsDirFileUsed = settings.IsDirFileUsed;
            IsServiceInstalled = settings.IsServiceInstalled;
            MaxRetransmit = settings.MaxRetransmit;
            RootFolder = settings.RootFolder;
            Timeout = settings.Timeout;
            TransferPermissions = settings.TransferPermissions;
            LogDetailsLevel = settings.LogDetailsLevel;
            IsUploadLimitUsed = settings.IsUploadLimitUsed;
            UploadLimitSize = settings.UploadLimitSize;
            RemoteAgentInterface = settings.RemoteAgentInterface;
            RemoteAgentSupportConnectFromAnyIP = settings.RemoteAgentSupportConnectFromAnyIP;
            RemoteAgentPort = settings.RemoteAgentPort;
            IsRemoteAgentEnabled = settings.IsRemoteAgentEnabled;
            // Clearing before adding leaves exactly the source's entries with nothing kept from
            // earlier contents; for example, three entries here and two in the source end with
            // those two.
            RemoteAgentIPPermissions.Clear();
            IPPermissions.Clear();
            foreach (var raPermission in settings.RemoteAgentIPPermissions)
                RemoteAgentIPPermissions.Add((RemoteAgentIPPermission)raPermission.Clone());
            foreach (var permission in settings.IPPermissions)
                IPPermissions.Add((IPPermission)permission.Clone());
        }

        #endregion ICloneable

        #region overriden methods

        /// <summary>
        /// Unlike GetCopy, this assigns brand-new permission collections, so the references change
        /// and PropertyChanged is raised for both collection properties; anything still holding the
        /// old collections no longer sees this object's lists.
        /// </summary>
        public void Reset()
        {
            SetDefaultsValues();
        }

        #endregion overriden methods

        /// <summary>
        /// Assigns every setting through its property setter, so a call on a live instance raises
        /// PropertyChanged for each value that differs from its default, and values already at
        /// their defaults stay silent.
        /// </summary>
        private void SetDefaultsValues()
        {
            // The default root is the process's current working directory at the moment of the
            // call, so a Reset later in the run may pick a different folder than the constructor
            // did.
            RootFolder = Directory.GetCurrentDirectory();
            // A literal text value, not an address form; RemoteAgentInterface defaults to the same
            // text below.
            BindingIP = "(All assigned)";
            // 69 is the standard TFTP server port; the remote agent port defaults to 70 below.
            BindingPort = 69;
            Timeout = 5;
            MaxRetransmit = 5;
            FileConflictResolve = FileNamesConflictResolve.Rename;
            TransferPermissions = FileTransferPermissions.AllowUploadDownload;
            IPPermissions = new ObservableCollection<IPPermission>();
            IsAnticipationWindowUsed = false;
            AnticipationWindowSize = 1;
            IsCustomDataPacketSizeUsed = false;
            // 512 bytes is the standard TFTP data block size; it is stored even while
            // IsCustomDataPacketSizeUsed is false.
            DataPacketSize = 512;
            IsDirFileUsed = false;
            LogDetailsLevel = LoggingDetailsLevel.Average;
            IsUploadLimitUsed = false;
            // UploadLimitSize holds 1 while the limit itself is off; its unit is left to the code
            // that reads it.
            UploadLimitSize = 1;
            IsRemoteAgentEnabled = false;
            RemoteAgentSupportConnectFromAnyIP = true;
            RemoteAgentInterface = "(All assigned)";
            RemoteAgentPort = 70;
            RemoteAgentIPPermissions = new ObservableCollection<RemoteAgentIPPermission>();
        } //default values

        #region IComparable

        /// <summary>
        /// Orders two settings objects by comparing values one at a time in a fixed sequence and
        /// returning the first non-zero result, so earlier values dominate. For example, two
        /// objects equal except for BindingPort 69 against 70 return a negative number at the port
        /// step. IsServiceInstalled is not among the compared values, so objects that differ only
        /// there compare as 0.
        /// </summary>
        public int CompareTo(object obj)
        {
            // A null argument or any object not implementing ITFTPServerSettings fails this test
            // and falls through to the ArgumentException at the end.
            if (obj is ITFTPServerSettings)
            {
                ITFTPServerSettings compareWithSettings = obj as ITFTPServerSettings;
                int result;
                // CompareTo is called on this instance's own fields, so its string fields must be
                // non-null; the other object's strings may be null, since string.CompareTo ranks a
                // null argument below any string.
                result = _anticipationWindowSize.CompareTo(compareWithSettings.AnticipationWindowSize);
                if (result != 0) return result;

                // string.CompareTo is culture-sensitive, so the order between two differing
                // interface or path texts can depend on the current culture.
                result = _bindingIP.CompareTo(compareWithSettings.BindingIP);
                if (result != 0) return result;

                result = _bindingPort.CompareTo(compareWithSettings.BindingPort);
                if (result != 0) return result;

                result = _dataPacketSize.CompareTo(compareWithSettings.DataPacketSize);
                if (result != 0) return result;

                // Enum values compare by their underlying numbers, so the order follows the enum's
                // declared values, not their names.
                result = _fileConflictResolve.CompareTo(compareWithSettings.FileConflictResolve);
                if (result != 0) return result;

                // bool.CompareTo puts false before true, so the object with the flag off compares
                // as smaller.
                result = _isAnticipationWindowUsed.CompareTo(compareWithSettings.IsAnticipationWindowUsed);
                if (result != 0) return result;

                result = _isCustomDataPacketSizeUsed.CompareTo(compareWithSettings.IsCustomDataPacketSizeUsed);
                if (result != 0) return result;

                result = _isDirFileUsed.CompareTo(compareWithSettings.IsDirFileUsed);
                if (result != 0) return result;

                result = _isUploadLimitUsed.CompareTo(compareWithSettings.IsUploadLimitUsed);
                if (result != 0) return result;

                result = _logDetailsLevel.CompareTo(compareWithSettings.LogDetailsLevel);
                if (result != 0) return result;

                result = _maxRetransmit.CompareTo(compareWithSettings.MaxRetransmit);
                if (result != 0) return result;

                result = _rootFolder.CompareTo(compareWithSettings.RootFolder);
                if (result != 0) return result;

                result = _timeout.CompareTo(compareWithSettings.Timeout);
                if (result != 0) return result;

                result = _transferPermissions.CompareTo(compareWithSettings.TransferPermissions);
                if (result != 0) return result;

                result = _uploadLimitSize.CompareTo(compareWithSettings.UploadLimitSize);
                if (result != 0) return result;
                // The permission lists are only compared element-wise, entry against entry at the
                // same position, once their counts are known to match.
                if (_ipPermissions.Count != compareWithSettings.IPPermissions.Count) return -1;
                // Zip pairs entries at the same index and All is true for an empty sequence, so
                // two empty lists give 0. Any unequal pair gives -1, for example a,b against a,c,
                // so this step tells only equal from unequal and orders nothing.
                result = _ipPermissions.Zip(compareWithSettings.IPPermissions, (p, p1) => p.CompareTo(p1)).All(r => r == 0) ? 0 : -1;
                if (result != 0) return result;

                result = _remoteAgentInterface.CompareTo(compareWithSettings.RemoteAgentInterface);
                if (result != 0) return result;

                result = _remoteAgentPort.CompareTo(compareWithSettings.RemoteAgentPort);
                if (result != 0) return result;
                // The remote agent lists follow the same rule as the IP permission lists: a count
                // mismatch returns -1 at once, and otherwise entries are paired by position.
                if (_remoteAgentIPPermissions.Count != compareWithSettings.RemoteAgentIPPermissions.Count) return -1;
                result = _remoteAgentIPPermissions.Zip(compareWithSettings.RemoteAgentIPPermissions, (p, p1) => p.CompareTo(p1)).All(r => r == 0) ? 0 : -1;
                if (result != 0) return result;

                result = _isRemoteAgentEnabled.CompareTo(compareWithSettings.IsRemoteAgentEnabled);
                if (result != 0) return result;

                result = _remoteAgentSupportConnectFromAnyIP.CompareTo(compareWithSettings.RemoteAgentSupportConnectFromAnyIP);
                if (result != 0) return result;

                // Reached only when every compared value matched, so result is 0 here.
                return result;
            }

            // The message text comes from the project's resources.
            throw new ArgumentException(Resources.TFTPServerSettings_CompareTo_Parameter_is_not_ITFTPServerSettings_type_object);
        }

        #endregion IComparable

        #endregion settings operations
    }
}
