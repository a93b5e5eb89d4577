/*
 * Holds the server settings in a form BinaryFormatter can write. The constructor taking
 * ITFTPServerSettings reads each value from it, CommandParser serializes the object into
 * configuration messages, and GetServerSettingsInfo rebuilds it. Because the auto-properties'
 * backing fields are what gets serialized, renaming or retyping a property changes the stream both
 * sides must agree on.
 */
using System;
using System.Collections.Generic;
using TFTPServer.Foundation.Definitions;

namespace TFTPServer.RemoteAgent
{
    [Serializable]
    public class TFTPServerSettingsInfo
    {
        /// <summary>
        /// Leaves every property at its default; IPPermissions stays null until it is set.
        /// </summary>
        public TFTPServerSettingsInfo()
        {
        }

        public TFTPServerSettingsInfo(ITFTPServerSettings settings)
        {
            RootFolder = settings.RootFolder;
            BindingIP = settings.BindingIP;
            BindingPort = settings.BindingPort;
            Timeout = settings.Timeout;
            MaxRetransmit = settings.MaxRetransmit;
            FileConflictResolve = settings.FileConflictResolve;
            TransferPermissions = settings.TransferPermissions;
            IsCustomDataPacketSizeUsed = settings.IsCustomDataPacketSizeUsed;
            DataPacketSize = settings.DataPacketSize;
            IsDirFileUsed = settings.IsDirFileUsed;
            LogDetailsLevel = settings.LogDetailsLevel;
            IsUploadLimitUsed = settings.IsUploadLimitUsed;
            UploadLimitSize = settings.UploadLimitSize;            

            // Builds a new list, so adding or removing entries here leaves settings.IPPermissions
            // untouched; each entry goes through the IPPermission constructor that takes another
            // permission.
            IPPermissions = new List<IPPermission>();
            foreach (var ipPermission in settings.IPPermissions)
            {
                IPPermissions.Add(new IPPermission(ipPermission));
            }
        }

        public string RootFolder { get; set; }
        public string BindingIP { get; set; }
        public int BindingPort { get; set; }
        public int Timeout { get; set; }
        public int MaxRetransmit { get; set; }
        public FileNamesConflictResolve FileConflictResolve { get; set; }
        public FileTransferPermissions TransferPermissions { get; set; }
        public List<IPPermission> IPPermissions { get; set; }
        public bool IsCustomDataPacketSizeUsed { get; set; }
        public int DataPacketSize { get; set; }
        public bool IsDirFileUsed { get; set; }
        public LoggingDetailsLevel LogDetailsLevel { get; set; }
        public bool IsUploadLimitUsed { get; set; }
        public int UploadLimitSize { get; set; }
    }
}
