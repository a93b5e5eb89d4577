/*
 * Serves a read request: opens the requested file, optionally negotiates options with an OACK,
 * then sends data in windows of up to AnticipationWindow blocks. StartProcess opens the file and
 * either sends the OACK (when the client gave any option) or sends the first window at once. Each
 * window is kept in _blocksToSend and resent whole on timeout. ACKs for earlier blocks in the
 * window drop those blocks and count their bytes, while the ACK for the window's last block builds
 * the next window or, after a short block, finishes successfully. Datagram handling runs under
 * _locker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using TFTPServer.NetworkOperationsManager.Properties;
using TFTPServer.NetworkOperationsManager.UDPDatagramms;
using TFTPServer.Foundation.Definitions;

namespace TFTPServer.NetworkOperationsManager
{
    internal class TFTPDownloadSession : BaseTFTPSession
    {
        /// <summary>
        /// Most blocks sent before waiting for an ACK; values below 2 send one block per window.
        /// </summary>
        private readonly int _anticipationWindow;
        /// <summary>
        /// Blocks of the current window in block-number order, kept so a timeout can resend them
        /// all.
        /// </summary>
        private readonly List<SendBlock> 
            _blocksToSend = new List<SendBlock>();

        public TFTPDownloadSession(IPEndPoint remoteEnd, UDPDatagramm datagramm, TFTPServerSettings tftpSettings, 
                                   IFileManager fileManager, ILogger logger) 
            : base(remoteEnd, datagramm as UDPRequestDatagramm, tftpSettings, fileManager, logger)
        {
            _anticipationWindow = tftpSettings.AnticipationWindow;
            _initialDatagramm = datagramm as UDPRequestDatagramm;
            _remoteEndpoint = remoteEnd;
            // Any option in the request switches to extended mode, which answers with an OACK
            // before sending data.
            _isExtendedMode = _initialDatagramm.Blksize != null ||
                              _initialDatagramm.Size != null || _initialDatagramm.Timeout != null ||
                              _initialDatagramm.TSize != null;

        }

        private Stream PrepareFileForsend()
        {
            FileName = _initialDatagramm.FileName;
            var result = _fileManager.GetFileStreamForRead(_initialDatagramm.FileName);
            FileSize = result.Length;
            return result;
        }

        private void PrepareNewDataToSend()
        {
            
            // Reads blocks until the window is full or a block comes back short. For example, with
            // block size 512, window 4 and a 1300-byte file, blocks of 512, 512 and 276 bytes are
            // built and the short one stops the loop. A 1024-byte file yields 512, 512 and an
            // empty block, which tells the client the file has ended. The first block is always
            // read, so an empty file sends one empty block.
            _blockNumber++;
            var cur = new DATADatagramm(InternalBlockNumber, _blockSize, _fileStream);
            var curBlock = new SendBlock {Data = cur.GetDatagramAsBytes(), EndPoint = _remoteEndpoint, BlockNumber = InternalBlockNumber};
            _blocksToSend.Add(curBlock);
            int isSend = 1;
            while ((isSend < _anticipationWindow) && (cur.Data.Length == _blockSize))
            {
                _blockNumber++;
                cur = new DATADatagramm(InternalBlockNumber, _blockSize, _fileStream);
                curBlock = new SendBlock { Data = cur.GetDatagramAsBytes(), EndPoint = _remoteEndpoint,BlockNumber = InternalBlockNumber};
                _blocksToSend.Add(curBlock);
                isSend += 1;
            }
        }

        private void TryToNegotiateOptionsAndStart(long fileSize)
        {
            
            if (_isExtendedMode)
            {
                SendOACKConfirmation(fileSize);
            }
            else
            {
                // Without options, the server's own timeout and block size apply and the first
                // window goes out at once.
                _timeout = _tftpSettings.TimeOut;
                _blockSize = _tftpSettings.BlockSize;
                PrepareNewDataToSend();
                SendDatagramm();
            }
            _logger.AddInformation(string.Format(Resources.TFTPDownloadSession_TryToNegotiateOptionsAndStart_Starting_to_send_file_file_size_block_size_timeout, _initialDatagramm.FileName, _fileStream.Length, _blockSize, _timeout));
            
        }

        private void SendOACKConfirmation(long fileSize)
        {
            var DataBytes = new List<byte>();
            // Opcode 6 (OACK) as two big-endian bytes, followed by name, zero, value, zero for
            // each accepted option.
            DataBytes.Add(Convert.ToByte(0));
            DataBytes.Add(Convert.ToByte(6));

            // Each helper also sets the session value it negotiates, so _blockSize and _timeout
            // are fixed before the first DATA block is built.
            AddBlockSizeToOACK(DataBytes, fileSize);
            AddFileSizeToOACK(DataBytes, fileSize);
            AddTimeoutToOACK(DataBytes);

            SendData(DataBytes.ToArray());
        }

        private void AddTimeoutToOACK(List<byte> DataBytes)
        {
            if (IsExtendParamaterCanBeApplied(_initialDatagramm.Timeout))
            {
                DataBytes.AddRange(GetBytesListFromString(UDPDatagrammParameterNames.timeout.ToString()));
                DataBytes.Add(DatagramSeparator);
                DataBytes.AddRange(GetBytesListFromString(_initialDatagramm.Timeout.ToString()));
                DataBytes.Add(DatagramSeparator);
                // The reply echoes the client's value as given, while _timeout takes that value
                // only when it is positive and otherwise uses the server setting.
                _timeout = (_initialDatagramm.Timeout.HasValue && _initialDatagramm.Timeout.Value > 0)? _initialDatagramm.Timeout.Value : _tftpSettings.TimeOut;
            }
            else
            {
                _timeout = (int)_tftpSettings.TimeOut;
            }
        }

        private void AddFileSizeToOACK(List<byte> DataBytes, long fileSize)
        {
            if (IsExtendParamaterCanBeApplied(_initialDatagramm.TSize))
            {
                DataBytes.AddRange(GetBytesListFromString(UDPDatagrammParameterNames.tsize.ToString()));
                DataBytes.Add(DatagramSeparator);
                // tsize is answered with the real file length, whatever value the client sent.
                DataBytes.AddRange(GetBytesListFromString(fileSize.ToString()));
                DataBytes.Add(DatagramSeparator);
            }
        }

        private void AddBlockSizeToOACK(List<byte> DataBytes, long fileSize)
        {
            var blockSize = GetEnoughBlockSize(_initialDatagramm.Blksize, fileSize);
            // Only an option the client asked for is acknowledged; without it the default size holds.
            if (IsExtendParamaterCanBeApplied(_initialDatagramm.Blksize))
            {
                DataBytes.AddRange(GetBytesListFromString(UDPDatagrammParameterNames.blksize.ToString()));
                DataBytes.Add(DatagramSeparator);
                DataBytes.AddRange(GetBytesListFromString(blockSize.ToString()));
                DataBytes.Add(DatagramSeparator);
            }
            // This is set even when blksize isn't acknowledged; in that case it is
            // DefaultBlockSize, not the server's BlockSize setting.
            _blockSize = blockSize;
        }

        private int GetEnoughBlockSize(int? currentBlockSize, long fileSize)
        {
            // For example, 1468 stays 1468, 70000 is capped to 65464, and null or 0 gives 512.
            if (currentBlockSize == null || currentBlockSize.Value <= 0)
                return DefaultBlockSize;
            return Math.Min(currentBlockSize.Value, TFTPServerSettings.MAXIMUM_BLOCK_SIZE);

        }

        private bool IsExtendParamaterCanBeApplied(long? paramValue)
        {
            // Only the option's presence counts; its value isn't checked here.
            return paramValue != null;
        }

        #region overrides of BaseTFTPSession

        protected override void StartProcess()
        {
            try
            {
                // Opening the file first lets a FileManagerException, such as one for a missing
                // file, reach the client as an error datagram. SetProcessingStatus must come
                // before negotiation because SendDatagramm sends nothing unless Status is Process.
                _fileStream = PrepareFileForsend();
                _blockNumber = 0;
                Processed = 0;
                OnSessionStarted();
                SetProcessingStatus();
                TryToNegotiateOptionsAndStart(_fileStream.Length);
                
            }
            catch (FileManagerException ex)
            {
                SendError(ex.ErrorCode, ex.Message);
                LogError( Resources.TFTPDownloadSession_StartProcess_I_O_error_during_download, ex.Message);
                Finish(TFTPSessionStatus.Failt);
            }
        }

        public override TFTPSessionType SessionType
        {
            get { return TFTPSessionType.Download;  }
            // The session type is fixed; assignments are ignored.
            protected set
            {
            }

        }

        protected override void SendDatagramm()
        {
            lock (_locker)
            {
                // Sends the whole window and arms the timeout; the base timeout handler calls this
                // again for each retry.
                if ((Status == TFTPSessionStatus.Process) && (_blocksToSend.Count > 0) && Status == TFTPSessionStatus.Process)
                {
                    foreach (var bloks in _blocksToSend)
                        SendBlock(bloks);
                    StartTimer();
                }
            }
        }

        protected override void OnReceiveDatagramm(SendBlock block)
        {

            lock (_locker)
            {
                if (Status == TFTPSessionStatus.Process)
                {
                    var datagramm = UDPDatagrammParser.Parse(block.Data);
                    if (datagramm.Opcode == TFTPOpcodes.ACK)
                    {
                        ProcessAckDatagramm(datagramm);
                    }
                    else if (datagramm.Opcode == TFTPOpcodes.ERROR)
                    {
                        LogError("ERROR message received. ERROR code:{0}, message: {1}", ((ERRORDatagramm) datagramm).ErrorCode, ((ERRORDatagramm) datagramm).ErrorMessage);
                        Finish(TFTPSessionStatus.Failt);
                    }
                    else
                    {
                        string message = string.Format(Resources.TFTPDownloadSession_OnReceiveDatagramm_Unexpected_datagram_receive__Code, datagramm.Opcode);
                        LogError(message);
                        SendError(TFTPErrorCode.IllegalOperation, message);
                        Finish(TFTPSessionStatus.Failt);
                    }
                }
            }
        }

        private void ProcessAckDatagramm(UDPDatagramm datagramm)
        {
            // Only an ACK for the window's last block, wrapped to 16 bits, advances the transfer.
            int datagramNumber = ((ACKDatagramm)datagramm).Blocknumber;
            if (InternalBlockNumber != datagramNumber)
            {

                // An ACK for an earlier block in the window drops that block and counts its
                // payload (length minus the 4-byte header). Unknown or repeated numbers change
                // nothing and leave the timer running.
                SendBlock block = _blocksToSend.Where((x) => (x.BlockNumber == datagramNumber)).FirstOrDefault();
                if (block != null)
                {
                    _blocksToSend.Remove(block);
                    Processed += block.Data.Length - 4;
                }
                return;
            }
            // For example, with window 4 and blocks 1 to 4, an earlier ACK 2 counted block 2, so
            // ACK 4 counts blocks 1, 3 and 4 here. After an OACK, the client's ACK 0 matches block
            // number 0 with an empty list, so isLast stays false and the first window is built.
            StopTimer();
            var isLast = false;
            if (_blocksToSend.Count > 0)
            {
                // A last payload shorter than _blockSize, including an empty one, means the whole
                // file has been sent.
                isLast = _blocksToSend[_blocksToSend.Count - 1].Data.Length - 4 < _blockSize;
                foreach (var block in _blocksToSend)
                    Processed += block.Data.Length - 4;
            }

            if (!isLast)
            {
                _blocksToSend.Clear();
                PrepareNewDataToSend();
                // Progress resets the retry count used by the base timeout handler.
                _retryNumber = 0;
                SendDatagramm();
            }
            else
            {
                Finish(TFTPSessionStatus.Success);
                LogInformation(Resources.TFTPDownloadSession_ProcessAckDatagramm_Download_finished_successfully__Processed___0___Blocks_sent___1_, Processed, _blockNumber);
            }
        }

        #endregion
    }
}
