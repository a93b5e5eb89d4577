/*
 * Receives a file that a client writes to the server over TFTP. StartProcess reads the upload
 * limit and calls EstablishConnection, which opens the output stream and sends one of two replies:
 * a plain ACK, or an OACK when the request carried options (the _isExtendedMode flag set in the
 * constructor). Later datagrams arrive through OnReceiveDatagramm under _locker. DATA goes to
 * ProcessDataDatagramm, which writes the block, adds its length to Processed, checks the limit and
 * acknowledges the block. A payload shorter than _blockSize ends the session as successful, and
 * every other outcome logs and calls Finish as canceled or failed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Threading;
using TFTPServer.Foundation.Definitions;
using TFTPServer.NetworkOperationsManager.Properties;
using TFTPServer.NetworkOperationsManager.UDPDatagramms;
using System.Diagnostics;

namespace TFTPServer.NetworkOperationsManager
{
    internal class TFTPUploadSession : BaseTFTPSession
    {
        //length limitation, it can be zero 
        private int _uploadSizeLimit;

        public TFTPUploadSession(IPEndPoint remoteEnd, UDPDatagramm datagramm, IFileManager fileManager,
                                 ILogger logger, TFTPServerSettings tftpSettings) : base(
            remoteEnd, (UDPRequestDatagramm)datagramm, tftpSettings, fileManager, logger)
        {
            // Any parseable blksize, size, timeout or tsize option turns extended mode on, and
            // EstablishConnection then answers with an OACK instead of a plain ACK.
            _isExtendedMode = _initialDatagramm.Blksize.HasValue || _initialDatagramm.Size.HasValue ||
                              _initialDatagramm.Timeout.HasValue || _initialDatagramm.TSize.HasValue;
            FileName = _initialDatagramm.FileName;
        }

        /// <summary>
        /// Send OACK message back and create file
        /// </summary>
        private bool ProcessOACKConfirmation()
        {
            // An OACK is the opcode in two bytes followed by NUL-terminated name/value pairs.
            // AddFileSizeToOACK must run before the limit check below because it sets FileSize.
            List<byte> DataBytes = new List<byte>();
            DataBytes.Add(0);
            DataBytes.Add(Convert.ToByte(TFTPOpcodes.OACK));
            AddBlockSizeToOACK(DataBytes);
            AddFileSizeToOACK(DataBytes);
            AddTimeOutToOACK(DataBytes);
            bool flag = true;
            // uploading of file is possible
            if ((_uploadSizeLimit == 0) || (FileSize == 0) || (FileSize < _uploadSizeLimit))
            {
                // If opening the stream throws a FileManagerException, no OACK goes out and
                // StartProcess reports the error to the client.
                this._fileStream = _fileManager.GetFileStreamForWrite(_initialDatagramm.FileName);
                this.SendData(DataBytes.ToArray());

            }
            else
            {
                // Returning false keeps EstablishConnection from raising OnSessionStarted.
                flag = false;
                string errMessage = Resources.TFTPUploadSession_ProcessOACKConfirmation_File_can_not_be_upload_due_to_limit;
                LogError(errMessage);
                SendError(TFTPErrorCode.OPTION_NEGOTIATION_FAILED, errMessage);
                Finish(TFTPSessionStatus.CANCELED);
            }
            return flag;
            
        }

        private void AddTimeOutToOACK(List<byte> DataBytes)
        {
            if (IsExtendParamaterCanBeApplied(_initialDatagramm.Timeout))
            {
                DataBytes.AddRange(GetBytesListFromString
                                       (UDPDatagrammParameterNames.timeout.ToString()));
                DataBytes.Add(0);
                DataBytes.AddRange(GetBytesListFromString
                                       (_initialDatagramm.Timeout.ToString()));
                DataBytes.Add(0);
                // A zero or negative timeout is still echoed in the OACK, but the session uses the
                // configured timeout instead; for example, timeout=0 gives "timeout 0" on the wire
                // and _timeout = _tftpSettings.TimeOut.
                _timeout = (_initialDatagramm.Timeout.HasValue && _initialDatagramm.Timeout.Value > 0) ?
                    _initialDatagramm.Timeout.Value : _tftpSettings.TimeOut;
            }
            else
                _timeout = _tftpSettings.TimeOut;
        }


        private void AddFileSizeToOACK(List<byte> DataBytes)
        {
            if (IsExtendParamaterCanBeApplied(_initialDatagramm.TSize))
            {
                DataBytes.AddRange(GetBytesListFromString
                                       (UDPDatagrammParameterNames.tsize.ToString()));
                DataBytes.Add(0);
                DataBytes.AddRange(GetBytesListFromString
                                       (_initialDatagramm.TSize.ToString()));
                DataBytes.Add(0);
                // In a write request, tsize is the size the client announces, and it feeds the
                // limit check in ProcessOACKConfirmation.
                FileSize = _initialDatagramm.TSize.HasValue ? _initialDatagramm.TSize.Value : 0;
            }
        }

        private void AddBlockSizeToOACK(List<byte> DataBytes)
        {
            if (IsExtendParamaterCanBeApplied(_initialDatagramm.Blksize))
            {
                DataBytes.AddRange(GetBytesListFromString
                                       (UDPDatagrammParameterNames.blksize.ToString()));
                DataBytes.Add(0);
                DataBytes.AddRange(GetBytesListFromString
                                       (_initialDatagramm.Blksize.ToString()));
                DataBytes.Add(0);
                // _blockSize decides when the transfer ends: a DATA payload shorter than it
                // finishes the session. Without the option it is DefaultBlockSize.
                _blockSize = (_initialDatagramm.Blksize != null)
                                 ? _initialDatagramm.Blksize.Value
                                 : int.MinValue;
            }
            else
                _blockSize = DefaultBlockSize;
        }

        /// <summary>
        /// Init connection. Fill in session properties. Create ouput file.
        /// </summary>
        protected override void StartProcess()
        {
            try
            {
                // The limit is read before EstablishConnection so that the OACK check sees it. A
                // FileManagerException sends its own TFTP error code to the client, and any other
                // exception is reported as UNDEFINED_ERROR.
                _uploadSizeLimit = _fileManager.UploadFileSizeLimit;
                this.EstablishConnection();
            }
            catch (FileManagerException fileManEx)
            {
                SendError(fileManEx.ErrorCode, fileManEx.Message);
                LogError(Resources.TFTPUploadSession_StartProcess_I_O_error_during_upload___0_, fileManEx.Message);
                Finish(TFTPSessionStatus.CANCELED);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.Message);
                SendError(TFTPErrorCode.UNDEFINED_ERROR, Resources.TFTPUploadSession_StartProcess_Unexpected_error);
                LogError(Resources.TFTPUploadSession_StartProcess_Unexpected_error_during_upload);
                Finish(TFTPSessionStatus.CANCELED);
            }
        }

        /// <summary>
        /// Session type. Necessary to know at first stage, when session already created but requests was not send
        /// </summary>
        public override TFTPSessionType SessionType
        {
            get
            {
                return TFTPSessionType.UPLOAD;
            }

            // Assignments are ignored, so the type always stays UPLOAD.
            protected set
            {
            }
        }

        /// <summary>
        /// Send last packet with block number
        /// </summary>
        protected override void SendDatagramm()
        {
            // Nothing is sent once the session has left PROCESSING, which is why callers send the
            // final ACK before Finish.
            if (Status == TFTPSessionStatus.PROCESSING)
            {
                byte[] _datagramm = new byte[4];
                _datagramm[0] = 0; _datagramm[1] = (Byte)TFTPOpcodes.ACK;
                // The block number goes out big-endian across two bytes, so 300 becomes 1, 44.
                // Above 65535 the high byte exceeds 255 and Convert.ToByte throws
                // OverflowException.
                _datagramm[2] = Convert.ToByte(InternalBlockNumber / 256);
                _datagramm[3] = Convert.ToByte(InternalBlockNumber % 256);
                SendData(_datagramm);
                // After each ACK the timer waits for the next DATA, and ProcessDataDatagramm stops
                // it when that DATA arrives.
                StartTimer();
            }
        }

        /// <summary>
        /// Receiving new portion of data.
        /// Saves file portion. Verify finishing condition.
        /// </summary>
        protected override void OnReceiveDatagramm(SendBlock block)
        {
            lock (_locker)
            {
                // Parse throws on an unknown opcode, and that exception leaves this method.
                var datagramm = UDPDatagrammParser.Parse(block.Data);
                if (datagramm == null)
                    return;

                // Any other opcode, including ACK, ends the session through ProcessWrongDatagramm.
                if (datagramm.Opcode == TFTPOpcodes.DATA)
                    ProcessDataDatagramm(datagramm);
                else
                    ProcessWrongDatagramm(datagramm);
            }
        }

        /// <summary>
        /// Establish connection, create output file, prepare data for sending.
        /// </summary>
        private void EstablishConnection()
        {
            // The status must be PROCESSING before SendDatagramm runs, because otherwise the first
            // ACK would not be sent. _blockNumber is the counter that SaveData advances.
            SetProcessingStatus();
            _blockNumber = 0;
            var flag = true;
            if (!_isExtendedMode)
            {
                // Plain mode has no options: the timeout comes from settings and FileSize is 0, so
                // the only size check is the per-block CheckUploaded.
                _timeout = _tftpSettings.TimeOut; FileSize = 0;
                this._fileStream = _fileManager.GetFileStreamForWrite(_initialDatagramm.FileName);
                SendDatagramm();
            }
            else
                flag = ProcessOACKConfirmation();
            if (flag)
            {
                OnSessionStarted();
                SetProcessingStatus();
                _logger.AddInformation(String.Format(Properties.Resources.TFTPUploadSession_EstablishConnection_Starting_to_receive_file___0___block_size___1___file_size___2___timeout___3_, _initialDatagramm.FileName, _blockSize, FileSize, _timeout));
            }
        }

        /// <summary>
        /// Checks data block and decides what to do
        /// </summary>
        /// <param name="datagramm">Data datagramm</param>
        private void ProcessDataDatagramm(UDPDatagramm datagramm)
        {
            // A reply has arrived, so the retransmit timer is stopped before handling it.
            StopTimer();
            int readedBytesNumber = SaveData(datagramm);
            // SaveData finishes the session with Failt on an I/O error, and this check then stops
            // further processing.
            if (Status != TFTPSessionStatus.PROCESSING)
                return;
            // A duplicate block adds _blockSize to Processed even though nothing is written.
            Processed += readedBytesNumber;
            bool checkUploaded = CheckUploaded();
            if (checkUploaded)
            {
                _retryNumber = 0;
                // The ACK goes out before Finish because SendDatagramm only sends while
                // PROCESSING, so the client still gets the last ACK.
                SendDatagramm();                
                // With blksize 512, a 100-byte payload ends the transfer. A file that is an exact
                // multiple of 512 ends with a zero-length block. Duplicates return _blockSize, so
                // they never end the session.
                if (readedBytesNumber < _blockSize)
                {
                    LogInformation(Properties.Resources.TFTPUploadSession_ProcessDataDatagramm_Upload_finished_successfully__Processed___0___Blocks_received___1_, Processed, _blockNumber);
                    Finish(TFTPSessionStatus.SUCCESSFULL);
                }
            }
            else
            {
                // The block that crossed the limit has already been written to the stream by the
                // time the session is canceled.
                string errMessage = Resources.TFTPUploadSession_ProcessDataDatagramm_File_upload_canceled_due_to_limit;
                SendError(TFTPErrorCode.OPTION_NEGOTIATION_FAILED, errMessage);
                LogError(errMessage);
                Finish(TFTPSessionStatus.CANCELED);
            }
        }

        private int SaveData(UDPDatagramm datagramm)
        {
            var dataArray = ((DATADatagramm)datagramm).Data;
            try
            {
                int datagrammBlockNumber = ((DATADatagramm)datagramm).Blocknumber;
                // A block number not greater than the last one handled is a retransmission and is
                // skipped: with InternalBlockNumber 5, block 5 is skipped and block 6 is written.
                // Block 0 is never skipped.
                if ((InternalBlockNumber >= datagrammBlockNumber) && (datagrammBlockNumber > 0))
                {
                    return _blockSize;
                }
                // Any newer number is written, even one that skips ahead, and _blockNumber
                // advances by exactly one whatever number the datagram carries.
                _fileStream.Write(dataArray, 0, dataArray.Length);
                _blockNumber++;
                return dataArray.Length;
            }
            catch (System.IO.IOException)
            {
                // Any IOException from the write is reported to the client as DISK_FULL. The
                // return value of 0 lets the caller see the finished status and stop.
                SendError(TFTPErrorCode.DISK_FULL);
                LogError(Resources.TFTPUploadSession_SaveData_Writing_file_error_);
                Finish(TFTPSessionStatus.Failt);
                return 0;
            }
        }

        private void ProcessErrorDatagramm(UDPDatagramm datagramm)
        {
            ERRORDatagramm errorDatagramm = ((ERRORDatagramm)datagramm);
            // A client's ERROR only gets logged and cancels the session; no error datagram is sent
            // back.
            LogError(Resources.TFTPUploadSession_ProcessErrorDatagramm_Error_message_sent_by_client___1_, errorDatagramm.ErrorMessage);
            Finish(TFTPSessionStatus.CANCELED);
        }

        private void ProcessWrongDatagramm(UDPDatagramm datagramm)
        {
            if (datagramm.Opcode == TFTPOpcodes.ERROR)
            {
                ProcessErrorDatagramm(datagramm);
            }
            else
            {
                LogError(Resources.TFTPUploadSession_ProcessWrongDatagramm_Unexpected_operation_code___0_, datagramm.Opcode);
                Finish(TFTPSessionStatus.CANCELED);
            }
        }

        private bool CheckUploaded()
        {
            if (_uploadSizeLimit == 0) return true;
            // The limit is inclusive: with a limit of 1000, a Processed of 1000 passes and 1001
            // cancels the upload.
            return (Processed <= _uploadSizeLimit);
        }

        private bool IsExtendParamaterCanBeApplied(long? paramValue)
        {
            // Only presence counts here; the value's range is not checked.
            return paramValue != null;
        }
    }
}
