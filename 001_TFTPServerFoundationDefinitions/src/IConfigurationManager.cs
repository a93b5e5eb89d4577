/*
 * Contract for holding the current and default server settings, loading and saving them from a
 * default or named file, and applying them, with a NewSettingsApplied event for listeners.
 */
using System;

namespace TFTPServer.Foundation.Definitions
{
    public interface IConfigurationManager
    {
        ITFTPServerSettings ServerSettings { get; set; }
        ITFTPServerSettings DefaultServerSettings { get; }
        string SettingsDirectoryPath { get; }
        void ApplySettings();
        void LoadPersistingSettings();
        void LoadPersistingSettings(string fileName);
        void SavePersistingSettings();
        void SavePersistingSettings(string fileName);
        event EventHandler NewSettingsApplied;
    }
}
