/*
 * Protocol tests for the TFTP server on loopback. Each instance runs a server on a free port with
 * its own root folder and a security manager that allows downloads and uploads. TftpClient drives
 * reads, writes, option negotiation and raw packets against it. Assertions check file contents on
 * disk, the TFTP error codes the client receives, and the server's session list and status. Some
 * tests hold a download open by not acknowledging its first data packet, to see how Stop and
 * Terminate treat a running session.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using TFTPServer.Foundation.Definitions;
using TFTPServer.InfrastructureServices;
using Xunit;
using Server = TFTPServer.NetworkOperationsManager.TFTPServer;

namespace TFTPServer.Tests
{
    public class TFTPServerTests : IDisposable
    {
        private readonly MachineState _machine = new MachineState();
        private readonly string _root;
        private readonly FileManager _files = new FileManager();
        private readonly SecurityManager _security = new SecurityManager { GlobalPermissions = FileTransferPermissions.DownloadsAndUploads };
        private readonly Server _server;
        private readonly int _port = TestEnvironment.FreeUdpPort();

        public TFTPServerTests()
        {
            _files.RootFolder = _root = _machine.NewFolder();
            _server = new Server(_files, new Logger { IsInformationShown = true }, _security)
            {
                Interface = IPAddress.Loopback,
                ListenPort = _port,
                TimeOut = 2
            };
            _server.Run();
        }

        public void Dispose()
        {
            try { _server.Terminate(); }
            finally { _machine.Dispose(); }
        }

        /// <summary>
        /// Writes random bytes into the root folder and returns them, so the test can compare them
        /// with what the client gets back.
        /// </summary>
        private byte[] WriteFile(string name, int length)
        {
            var data = TestEnvironment.RandomBytes(length);
            File.WriteAllBytes(Path.Combine(_root, name), data);
            return data;
        }

        [Fact]
        public void Download_ReturnsWholeFileAcrossBlockNumberBoundary()
        {
            // 300 * 512 + 100 = 153,700 bytes make 301 blocks, the last one holding 100 bytes, so
            // block numbers go past 255 and need both bytes of the 16-bit block field.
            var data = WriteFile("big.bin", 300 * 512 + 100);
            using (var client = new TftpClient(_port))
                Assert.Equal(data, client.Get("big.bin"));
        }

        [Fact]
        public void Download_WithOptions_AnswersOackAndUsesThem()
        {
            var data = WriteFile("opt.bin", 5000);
            using (var client = new TftpClient(_port))
            {
                // tsize 0 asks the server for the size, so the OACK returns 5000; blksize 1024 and
                // timeout 3 come back as accepted.
                Assert.Equal(data, client.Get("opt.bin", "blksize", "1024", "tsize", "0", "timeout", "3"));
                Assert.Equal("1024", client.Oack["blksize"]);
                Assert.Equal("5000", client.Oack["tsize"]);
                Assert.Equal("3", client.Oack["timeout"]);
            }
            // The mode and the option names are case-insensitive; only the options asked for are acknowledged.
            using (var client = new TftpClient(_port))
            {
                IPEndPoint session;
                // A raw read request, opcode 1, with the mode and option name in upper case; the
                // expected reply is an OACK, opcode 6, with the size given as 5000.
                client.Send(Encoding.ASCII.GetBytes("\0\u0001opt.bin\0OCTET\0TSIZE\00\0"), new IPEndPoint(IPAddress.Loopback, _port));
                Assert.Equal("\0\u0006tsize\05000\0", Encoding.ASCII.GetString(client.Receive(out session)));
            }
        }

        [Fact]
        public void Download_WithAnticipationWindow_SendsSeveralBlocksPerAck()
        {
            // A window of 4 lets the server send more than one block per ack. 20 * 512 + 7 =
            // 10,247 bytes make 21 blocks, enough for MaxDataPerAck to go above one.
            _server.AnticipationWindow = 4;
            var data = WriteFile("window.bin", 20 * 512 + 7);
            using (var client = new TftpClient(_port))
            {
                Assert.Equal(data, client.Get("window.bin"));
                Assert.True(client.MaxDataPerAck > 1);
            }
        }

        [Fact]
        public void Upload_WritesWholeFile()
        {
            // 3 * 512 + 11 = 1547 bytes: three full blocks, then a last block of 11 bytes that
            // ends the transfer.
            var data = TestEnvironment.RandomBytes(3 * 512 + 11);
            using (var client = new TftpClient(_port))
                Assert.True(client.Put("up.bin", data));
            // The client finishing does not mean the server has written the file, so the test
            // waits both for the file and for the session to leave the list.
            Assert.True(TestEnvironment.WaitFor(() => File.Exists(Path.Combine(_root, "up.bin")) && _server.Sessions.Count == 0));
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(_root, "up.bin")));
        }

        /// <summary>
        /// Overwrite replaces the old file. Rename keeps the old file as same(0).txt and writes the
        /// new one under the name. SendError refuses the upload with TFTP error 6, file already
        /// exists, and leaves the old file in place.
        /// </summary>
        [Theory]
        [InlineData(FileNamesConflictResolve.OverwriteFile, true, false)]
        [InlineData(FileNamesConflictResolve.RenameFile, true, true)]
        [InlineData(FileNamesConflictResolve.SendError, false, false)]
        public void Upload_OverExistingFile_FollowsConflictMode(FileNamesConflictResolve mode, bool written, bool oldKept)
        {
            _files.ConflictResolvingWay = mode;
            var old = WriteFile("same.txt", 2000);
            var data = TestEnvironment.RandomBytes(100);
            using (var client = new TftpClient(_port))
            {
                Assert.Equal(written, client.Put("same.txt", data));
                if (!written) Assert.Equal(6, client.ErrorCode);
            }
            Assert.True(TestEnvironment.WaitFor(() => _server.Sessions.Count == 0));
            Assert.Equal(written ? data : old, File.ReadAllBytes(Path.Combine(_root, "same.txt")));
            var renamed = Path.Combine(_root, "same(0).txt");
            Assert.Equal(oldKept, File.Exists(renamed));
            if (oldKept) Assert.Equal(old, File.ReadAllBytes(renamed));
        }

        [Fact]
        public void Upload_PastSizeLimit_IsRefused()
        {
            // A 1000-byte limit against a 3000-byte upload: the client gets error code 8 instead
            // of a finished write.
            _files.UploadFileSizeLimit = 1000;
            using (var client = new TftpClient(_port))
            {
                Assert.False(client.Put("large.bin", TestEnvironment.RandomBytes(3000)));
                Assert.Equal(8, client.ErrorCode);
            }
        }

        [Fact]
        public void Upload_OnFullDisk_FailsSession()
        {
            // /dev/full refuses every write with "no space left on device".
            System.Diagnostics.Process.Start("ln", "-s /dev/full " + Path.Combine(_root, "full.bin")).WaitForExit();
            ITFTPSession session = null;
            // Keeps the first session added, since the list is empty again once the failed session
            // ends.
            _server.Sessions.CollectionChanged += (s, e) => session = session ?? (ITFTPSession)e.NewItems[0];
            using (var client = new TftpClient(_port))
            {
                Assert.False(client.Put("full.bin", TestEnvironment.RandomBytes(20 * 512)));
                // Code 3 is the TFTP disk-full error; the session itself has to end in status
                // Error.
                Assert.Equal(3, client.ErrorCode);
            }
            Assert.True(TestEnvironment.WaitFor(() => _server.Sessions.Count == 0));
            Assert.Equal(TFTPSessionStatus.Error, session.Status);
        }

        [Fact]
        public void DirTxt_ListsRootFolder()
        {
            // With dir.txt turned on, reading that name returns a listing of the root folder that
            // includes the file just written.
            _files.EnableDirTxt = true;
            WriteFile("a.bin", 10);
            using (var client = new TftpClient(_port))
                Assert.Contains("a.bin", System.Text.Encoding.UTF8.GetString(client.Get("dir.txt")));
        }

        /// <summary>
        /// A missing file gives TFTP error 1, file not found; a path climbing out of the root gives
        /// 2, access violation.
        /// </summary>
        [Theory]
        [InlineData("missing.bin", 1)]
        [InlineData("../outside.bin", 2)]
        public void Download_OfUnreachableFile_AnswersError(string name, int code)
        {
            using (var client = new TftpClient(_port))
            {
                Assert.Null(client.Get(name));
                Assert.Equal(code, client.ErrorCode);
            }
        }

        [Fact]
        public void Security_RefusesRequestsWithoutSession()
        {
            WriteFile("secret.bin", 10);
            // With global permissions set to None, the read is refused with access violation.
            _security.GlobalPermissions = FileTransferPermissions.None;
            using (var client = new TftpClient(_port))
            {
                Assert.Null(client.Get("secret.bin"));
                Assert.Equal(2, client.ErrorCode);
            }
            _security.GlobalPermissions = FileTransferPermissions.DownloadsAndUploads;
            // Global access is back, but an IP range covering the client with no download or
            // upload flag refuses both requests, and neither of them creates a session.
            _security.IPPermissions = new[] { new IPPermission { StartAddress = IPAddress.Parse("127.0.0.0"), EndAddress = IPAddress.Parse("127.0.0.255") } };
            using (var client = new TftpClient(_port))
            {
                Assert.Null(client.Get("secret.bin"));
                Assert.False(client.Put("new.bin", new byte[10]));
            }
            Assert.Empty(_server.Sessions);
        }

        /// <summary>
        /// Sends a read request for a one-block file and takes the first data packet without acking
        /// it, which keeps the session open. The out parameter is the session's own endpoint, where
        /// acks must go.
        /// </summary>
        private byte[] StartDownload(TftpClient client, out IPEndPoint session)
        {
            WriteFile("small.bin", 100);
            client.Send(TftpClient.Request(1, "small.bin"), new IPEndPoint(IPAddress.Loopback, _port));
            var packet = client.Receive(out session);
            Assert.True(TestEnvironment.WaitFor(() => _server.Sessions.Count == 1));
            return packet;
        }

        [Fact]
        public void Stop_WaitsForRunningSession()
        {
            using (var client = new TftpClient(_port))
            {
                IPEndPoint session;
                StartDownload(client, out session);
                // With a session open, Stop only moves the server to PendingStop, and Restart does
                // not leave that state. Acking block 1 ends the last session, and the server then
                // reaches Stop.
                _server.Stop();
                Assert.Equal(TFTPServerStatus.PendingStop, _server.Status);
                _server.Restart();
                Assert.Equal(TFTPServerStatus.PendingStop, _server.Status);
                client.Send(new byte[] { 0, 4, 0, 1 }, session);
                Assert.True(TestEnvironment.WaitFor(() => _server.Status == TFTPServerStatus.Stop));
            }
        }

        [Fact]
        public void Terminate_CancelsRunningSession()
        {
            using (var client = new TftpClient(_port))
            {
                IPEndPoint session;
                StartDownload(client, out session);
                // Terminate stops the server at once, drops the session and sends the client a
                // packet with opcode 5, an error.
                _server.Terminate();
                Assert.Equal(TFTPServerStatus.Stop, _server.Status);
                Assert.Empty(_server.Sessions);
                Assert.Equal(5, client.Receive(out session)[1]);
            }
        }
    }
}
