/*
 * Test helpers: one picks a free loopback UDP port, one makes repeatable pseudo-random byte
 * arrays, and one polls a condition until a deadline. MachineState reads the server's settings and
 * log files from the common application data folder when constructed. On Dispose it restores those
 * files and deletes the temp folders handed out by NewFolder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TFTPServer.Tests
{
    public static class TestEnvironment
    {
        public static int FreeUdpPort()
        {
            // Binding to port 0 lets the OS choose an unused port, but the socket closes on
            // return, so the port is not reserved for the caller.
            using (var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                return ((IPEndPoint)udp.Client.LocalEndPoint).Port;
        }

        public static byte[] RandomBytes(int length)
        {
            var bytes = new byte[length];
            // Seeding with the length makes a given length yield the same bytes on every run.
            new Random(length).NextBytes(bytes);
            return bytes;
        }

        public static bool WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            // The condition is tested before the deadline, so one that is already true returns
            // true even with a zero timeout; otherwise it is retried every 20 ms.
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                Thread.Sleep(20);
            }
            return true;
        }
    }

    /// <summary>
    /// Puts the machine-wide settings and log files back as they were, and removes the temp
    /// folders it made, when disposed.
    /// </summary>
    public sealed class MachineState : IDisposable
    {
        private static readonly string SettingsFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TFTPServer");
        /// <summary>
        /// This is evaluated at construction, so it records whether the folder existed before the
        /// test touched anything.
        /// </summary>
        private readonly bool _settingsFolderExisted = Directory.Exists(SettingsFolder);
        private readonly Dictionary<string, byte[]> _files = new Dictionary<string, byte[]>();
        private readonly List<string> _folders = new List<string>();

        public MachineState()
        {
            foreach (var name in new[] { "TFTPServer.settings", "TFTPServer.log" })
            {
                var path = Path.Combine(SettingsFolder, name);
                // A null value marks a file that was absent, so Dispose deletes it instead of
                // rewriting it.
                _files[path] = File.Exists(path) ? File.ReadAllBytes(path) : null;
            }
        }

        public string NewFolder()
        {
            var path = Path.Combine(Path.GetTempPath(), "tftp-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            _folders.Add(path);
            return path;
        }

        public void Dispose()
        {
            try
            {
                // When the folder did not exist beforehand, deleting it entirely undoes
                // everything, so the files are not restored one by one.
                if (!_settingsFolderExisted)
                {
                    if (Directory.Exists(SettingsFolder)) Directory.Delete(SettingsFolder, true);
                    return;
                }
                foreach (var file in _files)
                    if (file.Value != null) File.WriteAllBytes(file.Key, file.Value);
                    else File.Delete(file.Key);
            }
            finally
            {
                // This runs in finally, so temp folders are removed even if restoring the settings
                // throws.
                foreach (var folder in _folders)
                    if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }
    }
}
