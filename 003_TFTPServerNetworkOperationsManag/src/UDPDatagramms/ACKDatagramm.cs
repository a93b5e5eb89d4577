/*
 * Turns a received ACK datagram into its block number and throws for any other opcode. The number
 * comes from bytes 2 and 3 in big-endian order.
 */
using System;
using TFTPServer.NetworkOperationsManager.Properties;

namespace TFTPServer.NetworkOperationsManager.UDPDatagramms
{
    public class ACKDatagramm : UDPDatagramm
    {
        private int _blocknumber;

        public int Blocknumber
        {
            get { return _blocknumber; }
            set { _blocknumber = value; }
        }

        public override void ParseDatagramm(Byte[] datagrammData)
        {
            if (Opcode != TFTPOpcodes.ACK)
                throw new Exception(string.Format(Resources.ACKDatagramm_ParseDatagramm_, Opcode));
            Blocknumber = GetBlocknumberFromDatagramm(datagrammData);
        }

        private int GetBlocknumberFromDatagramm(byte[] datagrammData)
        {
            int blockNumber;
            var firstGigit = datagrammData[2];
            var secondDigit = datagrammData[3];
            // Both branches give 256 * high + low: bytes 1 and 2 give 258, and 0 and 7 give 7.
            // Data shorter than 4 bytes throws IndexOutOfRangeException.
            if (firstGigit == 0)
                blockNumber = secondDigit;
            else
                blockNumber = 256*firstGigit + secondDigit;
            return blockNumber;
        }
    }
}
