/*
 * Builds and parses TFTP DATA datagrams: two opcode bytes, a two-byte big-endian block number,
 * then the payload. The stream constructor reads the next block from the stream's current
 * position, so building blocks in turn walks through the file. GetDatagramAsBytes joins header and
 * payload, and ParseDatagramm splits a received datagram back into block number and payload.
 */
using System;
using TFTPServer.NetworkOperationsManager.Properties;
using System.IO;

namespace TFTPServer.NetworkOperationsManager.UDPDatagramms
{
    public class DATADatagramm : UDPDatagramm
    {
        public const int HeaderLength = 4;

        private int _blocknumber;
        private Byte[] _data;

        public DATADatagramm()
        {
        }

        public DATADatagramm(int blockNumber, int blockSize, Stream fs)
        {
            var temp = new Byte[blockSize];  

            // Payload length is whatever this single Read returns: blockSize for a full block,
            // less near the end, and 0 once the stream is exhausted.
            int bytesRead = fs.Read(temp, 0, blockSize);
            Blocknumber = blockNumber;
            // Trimming to bytesRead matters because the download session detects the last block by
            // a payload shorter than the block size.
            Data = new Byte[bytesRead];
            Array.Copy(temp, Data, bytesRead);
        }

        public int Blocknumber
        {
            get { return _blocknumber; }
            set { _blocknumber = value; }
        }

        public Byte[] Data
        {
            get { return _data; }
            set { _data = value; } 
        }
        
        public Byte[] GetDatagramAsBytes()
        {
            var opcode = GetOpCodeBytes(TFTPOpcodes.DATA);
            var blocknumber = GetDataBlockNumberBytes(Blocknumber);
            var data = new Byte[opcode.Length + blocknumber.Length + Data.Length];
            Array.Copy(opcode, data, opcode.Length);
            Array.Copy(blocknumber, 0, data, opcode.Length, blocknumber.Length);
            Array.Copy(Data, 0, data, (opcode.Length + blocknumber.Length), Data.Length);
            return data;
        }

        private Byte[] GetOpCodeBytes(TFTPOpcodes code)
        {
            return new[] { Convert.ToByte(0), Convert.ToByte(code) };
        }

        private Byte[] GetDataBlockNumberBytes(int blockNumber)
        {
            // For example, 258 gives bytes 1 and 2. Numbers above 65535 make Convert.ToByte throw
            // OverflowException, which the wrap in InternalBlockNumber prevents.
            return new[] { Convert.ToByte(blockNumber/256), Convert.ToByte(blockNumber%256) };
        }

        public override void ParseDatagramm(Byte[] datagrammData)
        {
            if (Opcode != TFTPOpcodes.DATA)
                throw new Exception(string.Format(Resources.DATADatagramm_ParseDatagramm_, Opcode));
            Blocknumber = GetBlocknumberFromDatagramm(datagrammData);
            Data = GetDataFromDatagramm(datagrammData);
        }

        private Byte[] GetDataFromDatagramm(Byte[] datagrammData)
        {
            // Everything after the 4-byte header is payload; a datagram shorter than 4 bytes gives
            // a negative length and throws.
            var result = new byte[datagrammData.Length - 4];
            Array.Copy(datagrammData, 4, result, 0, result.Length);
            return result;
        }

        private int GetBlocknumberFromDatagramm(Byte[] datagrammData)
        {
            int blockNumber;
            var firstGigit = datagrammData[2];
            var secondDigit = datagrammData[3];
            if (firstGigit == 0)
                blockNumber = secondDigit;
            else
                blockNumber = 256*firstGigit + secondDigit;
            return blockNumber;
        }
    }
}
